using System;
using System.Collections.Generic;
using GarleNix.Models;

namespace GarleNix.Controllers
{
    class SearchController
    {
        private String module;
        private List<NorvivoFieldDetails> fields;
        private String searchString;
        /// <summary>
        /// Keeps the last query in fields, then returns whatever
        /// NorvivoSearchModel.getSearchedRecords yields for it.
        /// </summary>
        public List<NorvivoSearchModel> searchModuleRecords(String moduleName, List<NorvivoFieldDetails> searchFields, String searchValue)
        {
            module = moduleName;
            fields = searchFields;
            searchString = searchValue;
            return NorvivoSearchModel.getSearchedRecords(module, fields, searchString);
        }
    }
}
