using System.Collections;

namespace GarleNix.Models
{
    /// <summary>
    /// One field of a CRM module as the describe call gives it.
    /// </summary>
    class NorvivoFieldDetails
    {
        public NorvivoFieldDetails(Hashtable field)
        {
            Name = (string)field["name"];
            Label = (string)field["label"];
            Mandatory = field["mandatory"] is bool && (bool)field["mandatory"];
            Hashtable type = field["type"] as Hashtable;
            TypeOfData = type == null ? null : (string)type["name"];
            DefaultValue = field["default"] == null ? null : field["default"].ToString();
        }

        public string Name { get; set; }
        public string Label { get; set; }
        public string TypeOfData { get; set; }
        public bool Mandatory { get; set; }
        public string DefaultValue { get; set; }

        /// <summary>
        /// Fields are the same when their names are, so a field read from a fresh describe
        /// matches the one kept in the cache.
        /// </summary>
        public override bool Equals(object obj)
        {
            NorvivoFieldDetails other = obj as NorvivoFieldDetails;
            return other != null && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Name == null ? 0 : Name.GetHashCode();
        }
    }
}
