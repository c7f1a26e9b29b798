using System;
using System.Collections;
using System.Collections.Generic;
using GarleNix.Connectors;
using GarleNix.VtWsClient;

namespace GarleNix.Models
{
    /// <summary>
    /// One record found by the attach-email search, as a row of the form's grid.
    /// </summary>
    class NorvivoSearchModel
    {
        /// <summary>
        /// The searched fields' labels and the hidden "WsId" column; the same for every record.
        /// </summary>
        public ArrayList ListHeaders { get; private set; }
        /// <summary>
        /// Header to the text shown, with a key for every header.
        /// </summary>
        public Hashtable DisplayValues { get; private set; }
        public string NorvivoWsId { get; private set; }
        public string VtModule { get; private set; }
        /// <summary>
        /// The whole record as JSON text, read back with JSON.JsonDecode.
        /// </summary>
        public string JsonEncodedRecordValues { get; private set; }

        public static List<NorvivoSearchModel> getSearchedRecords(string module, List<NorvivoFieldDetails> fields, string value)
        {
            ArrayList headers = new ArrayList();
            foreach (NorvivoFieldDetails field in fields)
                headers.Add(field.Label);
            headers.Add("WsId");
            List<NorvivoSearchModel> records = new List<NorvivoSearchModel>();
            foreach (Hashtable record in new NorvivoCrmConnector().getFilteredRecords(module, fields, value))
            {
                NorvivoSearchModel searchModel = new NorvivoSearchModel();
                searchModel.ListHeaders = headers;
                searchModel.NorvivoWsId = Convert.ToString(record["id"]);
                searchModel.VtModule = module;
                searchModel.JsonEncodedRecordValues = JSON.JsonEncode(record);
                searchModel.DisplayValues = new Hashtable();
                foreach (NorvivoFieldDetails field in fields)
                    searchModel.DisplayValues[field.Label] = Convert.ToString(record[field.Name]);
                searchModel.DisplayValues["WsId"] = searchModel.NorvivoWsId;
                records.Add(searchModel);
            }
            return records;
        }
    }
}
