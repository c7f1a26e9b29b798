using System;
using System.Collections.Generic;
using GarleNix.Models;

namespace GarleNix.Controllers
{
    class SearchController
    {
        private String module;
        private List<NorvivoFieldDetails> fieldName;
        private String searchString;
        /// <summary>
        /// Keeps the last query in fields, then returns whatever
        /// NorvivoSearchModel.getSearchedRecords yields for it.
        /// </summary>
        public List<NorvivoSearchModel> searchModuleRecords(String moduleName, List<NorvivoFieldDetails> searchFieldName, String searchValue)
        {
            module = moduleName;
            fieldName = searchFieldName;
            searchString = searchValue;
            return NorvivoSearchModel.getSearchedRecords(module, fieldName, searchString);
        }
    }
}
