using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GarleNix.Connectors;
using GarleNix.Models;

namespace GarleNix
{
    /// <summary>
    /// CRM metadata helpers of the attach-email form.
    /// </summary>
    partial class Utils
    {
        /// <summary>
        /// The CRM modules having fields of the given types, by label; asked once per list of
        /// types and kept in Cache.
        /// </summary>
        public List<NorvivoModuleDescription> getModulesList(ArrayList fieldTypes)
        {
            string cacheKey = string.Join(",", fieldTypes.ToArray());
            if (!Cache.modulesList.ContainsKey(cacheKey))
            {
                List<NorvivoModuleDescription> modules = new List<NorvivoModuleDescription>();
                foreach (Hashtable information in new NorvivoCrmConnector().getModuleListInformation(fieldTypes).Values)
                    modules.Add(new NorvivoModuleDescription((string)information["name"], (string)information["label"]));
                modules.Sort((first, second) => string.Compare(first.ModuleLabel, second.ModuleLabel));
                Cache.modulesList[cacheKey] = modules;
            }
            return Cache.modulesList[cacheKey];
        }

        public ArrayList getEmailModulesFieldFilterType()
        {
            return new ArrayList { "email" };
        }

        /// <summary>
        /// The fields last searched in the module, or an empty list.
        /// </summary>
        public List<NorvivoFieldDetails> getCachedSelectedModuleFields(string module)
        {
            return Cache.selectedModuleFields.ContainsKey(module) ? Cache.selectedModuleFields[module] : new List<NorvivoFieldDetails>();
        }

        /// <summary>
        /// Gives each mandatory field still empty a value: the user for owner fields, else the
        /// field's default, else a plain value of its type.
        /// </summary>
        public Hashtable fillMandatoryFieldValues(Hashtable values, string module)
        {
            string userId = UserModel.getcurrentUserInfo().VtUserId;
            foreach (NorvivoFieldDetails field in getModuleInstance(module).getMandatoryFields())
            {
                if (Convert.ToString(values[field.Name]).Length > 0)
                    continue;
                if (field.TypeOfData == "owner" && !string.IsNullOrEmpty(userId))
                    values[field.Name] = userId;
                else if (!string.IsNullOrEmpty(field.DefaultValue))
                    values[field.Name] = field.DefaultValue;
                else
                    values[field.Name] = getPlainFieldValue(field.TypeOfData);
            }
            return values;
        }

        private static string getPlainFieldValue(string fieldType)
        {
            switch (fieldType)
            {
                case "date":
                    return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case "datetime":
                    return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                case "time":
                    return DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                case "integer":
                case "double":
                case "currency":
                case "boolean":
                    return "0";
            }
            return "-";
        }
    }
}
