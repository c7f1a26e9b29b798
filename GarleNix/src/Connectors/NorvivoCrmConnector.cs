/*
 * Reads and writes CRM records for the current user through one web-service client shared by all
 * instances. It covers creating and updating records, searching, describing modules and the wsapp
 * sync calls. Each method that uses the client calls login() first, which takes credentials from
 * UserModel.getcurrentUserInfo(). login() builds a new client only when a forced login is flagged
 * or 25 minutes have passed since the last successful login. registerApplicationForSync returns
 * the key that the get, put, map and deregister sync calls take, and the batch methods split large
 * lists into several posts.
 */
namespace GarleNix.Connectors
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using GarleNix.Models;
    using GarleNix.VtWsClient;

    internal class NorvivoCrmConnector
    {
        /// <summary>
        /// Sent as the "type" value both when registering and when deregistering, so the two calls
        /// name the same application.
        /// </summary>
        private static readonly string appType = "Outlook";
        /// <summary>
        /// Registration sync type for servers newer than 5.10.16; userSyncType below is used for
        /// 5.10.16 and older and for the raw version string 6.0.0Beta.
        /// </summary>
        private static readonly string syncType = "userandgroup";
        private static readonly string userSyncType = "user";
        /// <summary>
        /// Only the two login methods assign it, and every method here that uses it calls login
        /// first.
        /// </summary>
        private static WSClient client;
        private string _userName;
        private string _AccessKey;
        private string _serverUrl;
        /// <summary>
        /// Running total of created, updated and deleted records counted by hasRecords; nothing in
        /// this class resets it, so the 5000-record paging limit in getSyncRecords counts every
        /// page fetched by this instance.
        /// </summary>
        private int _syncRecordsCount;

        public string UserName
        {
            get
            {
                return this._userName;
            }
            set
            {
                this._userName = value;
            }
        }

        public string AccessKey
        {
            get
            {
                return this._AccessKey;
            }
            set
            {
                this._AccessKey = value;
            }
        }

        public string ServerUrl
        {
            get
            {
                return this._serverUrl;
            }
            set
            {
                this._serverUrl = value;
            }
        }

        /// <summary>
        /// Logs in if needed, then creates the record; the client's reply is discarded, so callers
        /// get nothing back.
        /// </summary>
        public void createElement(string module, Hashtable values)
        {
            this.login();
            client.DoCreate(module, values);
        }

        /// <summary>
        /// Sends the value set through DoUpdate, whereas updateFields below uses DoRevise; both log
        /// in first and discard the reply.
        /// </summary>
        public void updateElement(Hashtable values)
        {
            this.login();
            client.DoUpdate(values);
        }

        public void updateFields(Hashtable values)
        {
            this.login();
            client.DoRevise(values);
        }

        /// <summary>
        /// Refreshes the session once before the loop, not per item, then lets each email model
        /// create itself in list order.
        /// </summary>
        public void attachEmails(List<NorvivoEmailModel> norvivoEmailItems)
        {
            this.login();
            foreach (NorvivoEmailModel emailItem in norvivoEmailItems)
            {
                emailItem.create();
            }
        }

        /// <summary>
        /// Copies the stored user's name, access key and URL into the properties on every call,
        /// even when the existing session is kept.
        /// </summary>
        public bool login()
        {
            UserModel userModel = UserModel.getcurrentUserInfo();
            this.UserName = userModel.VtUserName;
            this.AccessKey = userModel.VtAccessKey;
            this.ServerUrl = userModel.VtUrl;
            bool success = true;

            // ForceLogin is read but not cleared here, so while it stays set every call builds a
            // new client and logs in again.
            if (!userModel.ForceLogin && !this.isLoginNeeded(DateTime.UtcNow))
            {
                return success;
            }

            // The client is static, so a re-login here replaces the session for every instance of
            // this class. Until the login succeeds the session counts as stale.
            client = new WSClient(this.ServerUrl);
            userModel.ServerLastOperatedTime = DateTime.MinValue;
            // If DoLogin fails the time stays at DateTime.MinValue, so the next call of any method
            // retries; VtUserId is copied from the new client whether or not the login succeeded.
            success = client.DoLogin(this.UserName, this.AccessKey);
            userModel.VtUserId = client.UserId;
            // A successful login starts a new 25-minute window for isLoginNeeded.
            if (success)
                userModel.ServerLastOperatedTime = DateTime.UtcNow;
            return success;
        }

        /// <summary>
        /// Same as login() but uses the given credentials instead of the stored user's; the
        /// stored user's fresh session is kept only when the given credentials are the stored
        /// user's.
        /// </summary>
        public bool login(string vtUserName, string vtAccessKey, string vtUrl)
        {
            this.UserName = vtUserName;
            this.AccessKey = vtAccessKey;
            this.ServerUrl = vtUrl;
            UserModel userModel = UserModel.getcurrentUserInfo();
            bool success = true;

            if (!userModel.ForceLogin && !this.isLoginNeeded(DateTime.UtcNow) &&
                vtUserName == userModel.VtUserName && vtAccessKey == userModel.VtAccessKey && vtUrl == userModel.VtUrl)
            {
                return success;
            }

            client = new WSClient(this.ServerUrl);
            // After a login with credentials other than the stored user's, the stored user's login
            // time and VtUserId describe that other account's session.
            userModel.ServerLastOperatedTime = DateTime.MinValue;
            success = client.DoLogin(this.UserName, this.AccessKey);
            userModel.VtUserId = client.UserId;
            if (success)
                userModel.ServerLastOperatedTime = DateTime.UtcNow;
            return success;
        }

        /// <summary>
        /// Returns true once 25 minutes or more have passed since ServerLastOperatedTime: a login
        /// at 10:00 checked at 10:24 gives 24 minutes and false, at 10:25 gives true.
        /// DateTime.MinValue yields true, and a stored time later than operatingTime gives a
        /// negative span and false.
        /// </summary>
        public bool isLoginNeeded(DateTime operatingTime)
        {
            UserModel userInfo = UserModel.getcurrentUserInfo();
            var t = operatingTime - userInfo.ServerLastOperatedTime;

            if (t.TotalMinutes < 25)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Logs in, builds a LIKE query over the given fields with getSearchQuery and returns the
        /// rows DoQuery produces.
        /// </summary>
        public ArrayList getFilteredRecords(string moduleName, List<NorvivoFieldDetails> fieldNames, string searchValue)
        {
            this.login();
            string query = this.getSearchQuery(moduleName, fieldNames, searchValue);
            return client.DoQuery(query);
        }

        /// <summary>
        /// Example: module Contacts, fields firstname and email, value O'Neil gives "SELECT * From
        /// Contacts WHERE  firstname LIKE '%O''Neil%'  or  email LIKE '%O''Neil%' ;". With no
        /// fields the WHERE clause is left empty.
        /// </summary>
        public string getSearchQuery(string moduleName, List<NorvivoFieldDetails> selectedFields, string searchValue)
        {
            // A null search value becomes empty, which turns each pattern into '%%'; single quotes
            // are doubled so the value stays inside its quoted literal. Module and field names are
            // inserted as given.
            string safeSearchValue = (searchValue ?? string.Empty).Replace("'", "''");
            System.Text.StringBuilder search_query = new System.Text.StringBuilder();
            search_query.Append("SELECT * From " + moduleName);
            search_query.Append(" WHERE ");
            for (int i = 0; i < selectedFields.Count; i++)
            {
                NorvivoFieldDetails currfield = selectedFields[i];
                if (i != 0)
                {
                    search_query.Append(" or ");
                }

                search_query.Append(" " + currfield.Name + " LIKE '%" + safeSearchValue + "%' ");
            }

            search_query.Append(";");
            return search_query.ToString();
        }

        /// <summary>
        /// Same as createElement.
        /// </summary>
        public void saveRecord(string module, Hashtable values)
        {
            this.createElement(module, values);
        }

        /// <summary>
        /// Returns the names of fields whose type name is string, text, email or phone, read from
        /// the "fields" list of DoDescribe; the casts expect each field and its "type" entry to be
        /// Hashtables.
        /// </summary>
        public ArrayList getSearchFields(string module)
        {
            this.login();
            ArrayList searchFields = new ArrayList();
            ArrayList searchFieldTypes = new ArrayList();
            searchFieldTypes.Add("string");
            searchFieldTypes.Add("text");
            searchFieldTypes.Add("email");
            searchFieldTypes.Add("phone");

            Hashtable describeInfo = client.DoDescribe(module);
            ArrayList fields = (ArrayList)describeInfo["fields"];
            for (int f = 0; f < fields.Count; f++)
            {
                Hashtable currField = (Hashtable)fields[f];
                Hashtable typeObj = (Hashtable)currField["type"];
                if (searchFieldTypes.Contains(typeObj["name"]))
                {
                    searchFields.Add(currField["name"]);
                }
            }

            return searchFields;
        }

        /// <summary>
        /// Case-insensitive: "Calendar" is described as server module Events and "Tasks" as
        /// Calendar. The checks run in order, and since the first turns the name into Events, the
        /// second cannot also fire.
        /// </summary>
        public Hashtable getModuleDescription(string moduleName)
        {
            if (moduleName.ToLower() == "calendar")
            {
                moduleName = "Events";
            }

            if (moduleName.ToLower() == "tasks")
            {
                moduleName = "Calendar";
            }

            this.login();
            return client.DoDescribe(moduleName);
        }

        /// <summary>
        /// Logs in, chooses the sync type from the server version and returns the "key" field of
        /// the wsapp_register reply.
        /// </summary>
        public string registerApplicationForSync()
        {
            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("type", appType);
            this.login();

            // Change 5.10.16_pre to 5.10.16 to compare version number.
            string cleanedNorvivoVersion = Regex.Replace(client.norvivoVersion, "[^.0-9]", string.Empty);
            string[] cleanedVersion = cleanedNorvivoVersion.Split('.');
            if (cleanedVersion.Length > 4)
            {
                ArrayList cleanedVersionList = new ArrayList();
                for (int i = 0; i < 4; i++)
                {
                    cleanedVersionList.Add(cleanedVersion[i]);
                }

                cleanedNorvivoVersion = string.Join(".", (string[])cleanedVersionList.ToArray(typeof(string)));
            }

            Version serverVersion = new Version(cleanedNorvivoVersion);
            Version compareVersion = new Version("5.10.16");
            int result = serverVersion.CompareTo(compareVersion);
            LogManager.writeToDebug("CURRENT VERSION : " + client.norvivoVersion);
            LogManager.writeToDebug("COMPARE VERSION : " + compareVersion);
            // Versions up to and including 5.10.16 register as user sync: 5.10.16_pre cleans to
            // 5.10.16, compares equal and gets "user", while 6.0.1 gets "userandgroup". 6.0.0Beta
            // would clean to 6.0.0, which is newer, so the raw string is matched separately to get
            // "user".
            if (result <= 0 || client.norvivoVersion == "6.0.0Beta")
            {
                postData.Add("synctype", userSyncType);
            }
            else
            {
                postData.Add("synctype", syncType);
            }

            Hashtable registerResult = (Hashtable)client.DoInvoke("wsapp_register", postData, "POST");
            return (string)registerResult["key"];
        }

        /// <summary>
        /// Fetches one page of changes since lastSyncTime and may recurse for further pages,
        /// merging the created, updated and deleted lists; the original module name is passed on,
        /// so the Calendar/Tasks mapping is redone on each call.
        /// </summary>
        public Hashtable getSyncRecords(string module, string lastSyncTime, string syncKey, bool allPageRecords)
        {
            this.login();
            string ConvertedModuleName = module;
            if (module.ToLower() == "calendar")
            {
                ConvertedModuleName = "Events";
            }

            if (module.ToLower() == "tasks")
            {
                ConvertedModuleName = "Calendar";
            }

            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("key", syncKey);
            postData.Add("module", ConvertedModuleName);
            postData.Add("token", lastSyncTime);
            Hashtable syncResult = (Hashtable)client.DoInvoke("wsapp_get", postData, "POST");
            // The | binds tighter than && and evaluates both sides, so hasRecords always runs and
            // counts this page. The next page is fetched when the server reports more, this page
            // was empty or allPageRecords is set, and the total is at most 5000. Example: pages of
            // 3000 and then 2500 with more set give totals 3000 (fetch again) and 5500 (stop).
            if (!this.hasRecords(syncResult) | allPageRecords && this.hasMoreRecordsExist(syncResult) && this._syncRecordsCount <= 5000)
            {
                // The next request's token is this page's lastModifiedTime.
                long tempLastModifiedTime = Convert.ToInt64(syncResult["lastModifiedTime"]);
                Hashtable tempResult = this.getSyncRecords(module, tempLastModifiedTime.ToString(), syncKey, allPageRecords);
                ArrayList tempCreated = (ArrayList)tempResult["created"];
                ArrayList tempUpdated = (ArrayList)tempResult["updated"];
                ArrayList tempDeleted = (ArrayList)tempResult["deleted"];
                ArrayList syncCreated = (ArrayList)syncResult["created"];
                ArrayList syncUpdated = (ArrayList)syncResult["updated"];
                ArrayList syncDeleted = (ArrayList)syncResult["deleted"];
                // The later page's lists come first, with this page's records appended after them.
                tempCreated.AddRange(syncCreated);
                tempUpdated.AddRange(syncUpdated);
                tempDeleted.AddRange(syncDeleted);
                Hashtable returnResult = new Hashtable();
                returnResult["created"] = tempCreated;
                returnResult["updated"] = tempUpdated;
                returnResult["deleted"] = tempDeleted;
                // Token and more flag come from the last page fetched, so a caller sees more as
                // true when the 5000 limit stopped paging.
                returnResult["lastModifiedTime"] = tempResult["lastModifiedTime"];
                returnResult["more"] = tempResult["more"];
                return returnResult;
            }

            return syncResult;
        }

        /// <summary>
        /// Sends allValues to wsapp_put in consecutive slices of numOfRecordsPerBatch: 250 records
        /// with batch 100 go as 100, 100 and 50, after which offset 300 ends the loop. Because it
        /// is a do-while, an empty list still sends one empty slice.
        /// </summary>
        public void putSyncRecordsInBatch(ArrayList allValues, string synckey, int numOfRecordsPerBatch)
        {
            int offset = 0;
            do
            {
                int recordWindow = numOfRecordsPerBatch;

                if ((allValues.Count - offset) < recordWindow)
                {
                    recordWindow = allValues.Count - offset;
                }

                ArrayList chunk = allValues.GetRange(offset, recordWindow);
                this.putSyncRecords(chunk, synckey);
                offset += numOfRecordsPerBatch;
            } while ((offset + 1) <= allValues.Count);
        }

        /// <summary>
        /// Logs in and posts the records as JSON under "element" with the sync key; the same JSON
        /// is also written to the debug log.
        /// </summary>
        public void putSyncRecords(ArrayList values, string synckey)
        {
            this.login();
            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("key", synckey);
            postData.Add("element", client.ToJSONString(values));
            LogManager.writeToDebug(client.ToJSONString(values));
            client.DoInvoke("wsapp_put", postData, "POST");
        }

        /// <summary>
        /// Same slicing as putSyncRecordsInBatch, but each slice goes to wsapp_map through
        /// mapSyncRecords.
        /// </summary>
        public void mapSyncRecordsInBatch(ArrayList values, string synckey, int numOfRecordsPerBatch)
        {
            int offset = 0;
            do
            {
                int recordWindow = numOfRecordsPerBatch;

                if ((values.Count - offset) < recordWindow)
                {
                    recordWindow = values.Count - offset;
                }

                ArrayList chunk = values.GetRange(offset, recordWindow);
                this.mapSyncRecords(chunk, synckey);
                offset += numOfRecordsPerBatch;
            } while ((offset + 1) <= values.Count);
        }

        public void mapSyncRecords(ArrayList values, string synckey)
        {
            this.login();
            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("key", synckey);
            postData.Add("element", client.ToJSONString(values));
            client.DoInvoke("wsapp_map", postData, "POST");
        }

        /// <summary>
        /// Sends the sync key together with the same application type used at registration.
        /// </summary>
        public void DeRegisterApplicationFromSync(string syncKey)
        {
            this.login();
            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("key", syncKey);
            postData.Add("type", appType);
            client.DoInvoke("wsapp_deregister", postData, "POST");
        }

        /// <summary>
        /// Passes the filter straight to DoListTypes after logging in.
        /// </summary>
        public Hashtable getModulesList(ArrayList filterFieldTypes)
        {
            this.login();
            return client.DoListTypes(filterFieldTypes);
        }

        /// <summary>
        /// Returns the "information" table of the list-types reply, keyed by module name, or an
        /// empty table when that entry is missing or not a Hashtable.
        /// </summary>
        public Hashtable getModuleListInformation(ArrayList filterFieldTypes)
        {
            Hashtable listTypesResult = this.getModulesList(filterFieldTypes);
            Hashtable moduleInformation = null;
            if (listTypesResult["information"] is Hashtable)
            {
                moduleInformation = (Hashtable)listTypesResult["information"];
            }
            else
            {
                moduleInformation = new Hashtable();
            }

            // Each module's own table gets a "name" entry holding its key; every value must be a
            // Hashtable, and Hashtable.Add throws if a "name" key is already there.
            foreach (DictionaryEntry item in moduleInformation)
            {
                ((Hashtable)moduleInformation[item.Key]).Add("name", item.Key);
            }

            return moduleInformation;
        }

        /// <summary>
        /// True if any of the three lists is non-empty; it also adds all three counts to
        /// _syncRecordsCount, so calling it twice on one result counts that page twice.
        /// </summary>
        public bool hasRecords(Hashtable syncResult)
        {
            bool hasRecords = false;
            ArrayList createdRecords = (ArrayList)syncResult["created"];
            ArrayList updatedRecords = (ArrayList)syncResult["updated"];
            ArrayList deletedRecords = (ArrayList)syncResult["deleted"];
            if (createdRecords.Count > 0)
            {
                hasRecords = true;
            }

            if (updatedRecords.Count > 0)
            {
                hasRecords = true;
            }

            if (deletedRecords.Count > 0)
            {
                hasRecords = true;
            }

            this._syncRecordsCount = this._syncRecordsCount + createdRecords.Count + updatedRecords.Count + deletedRecords.Count;
            LogManager.writeToDebug("Norvivo Sync Records Count : " + this._syncRecordsCount.ToString());
            return hasRecords;
        }

        public bool hasMoreRecordsExist(Hashtable syncResult)
        {
            // The unboxing cast throws if "more" is missing or not a bool.
            return (bool)syncResult["more"];
        }

        /// <summary>
        /// Joins the dot-separated parts into one integer, so "5.10.16" becomes 51016; any part
        /// that is not digits makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        public int norvivoVersionCastToInt(string version)
        {
            string[] versionNumbersInStringType = version.Split('.');
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (string number in versionNumbersInStringType)
            {
                sb.Append(number);
            }

            return Convert.ToInt32(sb.ToString());
        }
    }
}
