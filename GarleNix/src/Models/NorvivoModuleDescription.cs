/*
 * The describe constructor turns each entry of "fields" into a NorvivoFieldDetails and stores it
 * twice: keyed by name for lookup, and in arrival order for the filtered lists. Each list method
 * walks that order, so results keep the module's field order, and each call builds a new
 * ArrayList. The name-and-label constructor leaves both stores empty and all four permissions
 * false, so every list it yields is empty.
 */
using System.Collections;

namespace GarleNix.Models
{
    /// <summary>
    /// A CRM module: its name and label, the user's permissions on it and its fields, built from
    /// the describe call (or from the module list, which gives only name and label).
    /// </summary>
    class NorvivoModuleDescription
    {
        /// <summary>
        /// A later field with the same name replaces the earlier one here, but both stay in
        /// fieldOrder.
        /// </summary>
        private Hashtable fieldDetails = new Hashtable();
        private ArrayList fieldOrder = new ArrayList();

        public NorvivoModuleDescription(string module, string moduleLabel)
        {
            Module = module;
            ModuleLabel = moduleLabel;
        }

        public NorvivoModuleDescription(Hashtable describeResult)
        {
            Module = (string)describeResult["name"];
            ModuleLabel = (string)describeResult["label"];
            // A missing key or a non-bool value, such as the string "true", counts as false.
            Creatable = isTrue(describeResult["createable"]);
            Updatable = isTrue(describeResult["updateable"]);
            Deletable = isTrue(describeResult["deleteable"]);
            Retrieveable = isTrue(describeResult["retrieveable"]);
            // A missing or non-list "fields" entry gives a module with no fields; each element
            // must be a Hashtable, or the foreach cast throws.
            ArrayList fields = describeResult["fields"] as ArrayList ?? new ArrayList();
            foreach (Hashtable field in fields)
            {
                NorvivoFieldDetails details = new NorvivoFieldDetails(field);
                fieldDetails[details.Name] = details;
                fieldOrder.Add(details);
            }
        }

        public string Module { get; set; }
        public string ModuleLabel { get; set; }
        public bool Creatable { get; set; }
        public bool Updatable { get; set; }
        public bool Deletable { get; set; }
        public bool Retrieveable { get; set; }

        /// <summary>
        /// Field name to NorvivoFieldDetails.
        /// </summary>
        public Hashtable getModuleFieldDetails()
        {
            // The live table is returned, so a caller's changes show up in this description.
            return fieldDetails;
        }

        public ArrayList getMandatoryFields()
        {
            ArrayList fields = new ArrayList();
            foreach (NorvivoFieldDetails field in fieldOrder)
                if (field.Mandatory)
                    fields.Add(field);
            return fields;
        }

        public ArrayList getOwnerFields()
        {
            return getFieldsOfType("owner");
        }

        public ArrayList getEmailFields()
        {
            return getFieldsOfType("email");
        }

        /// <summary>
        /// The fields that name a record: its mandatory text fields, such as lastname or
        /// accountname.
        /// </summary>
        public ArrayList getEntityFields()
        {
            // For example, mandatory lastname (string) and assigned_user_id (owner) yield only
            // lastname.
            ArrayList fields = new ArrayList();
            foreach (NorvivoFieldDetails field in getMandatoryFields())
                if (field.TypeOfData == "string")
                    fields.Add(field);
            return fields;
        }

        private ArrayList getFieldsOfType(string type)
        {
            ArrayList fields = new ArrayList();
            foreach (NorvivoFieldDetails field in fieldOrder)
                if (field.TypeOfData == type)
                    fields.Add(field);
            return fields;
        }

        private static bool isTrue(object value)
        {
            // Only a boxed bool can be true; null gives false.
            return value is bool && (bool)value;
        }
    }
}
