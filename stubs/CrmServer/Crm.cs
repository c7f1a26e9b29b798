// A plain stand-in for norvivo CRM's web service (not the real thing): users, modules, records
// and the sync exchange, all kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace CrmServer
{
    internal class Field
    {
        public string Name, Label, Type, Default;
        public bool Mandatory;
    }

    internal class Module
    {
        public string Name, Label, Prefix;
        public Dictionary<string, object> Info;
        public List<Field> Fields = new List<Field>();
        public int LastNumber;
    }

    internal class Record
    {
        public Module Module;
        public string Id;
        public Dictionary<string, object> Values = new Dictionary<string, object>();
        public long Stamp;
        public string ByKey;
        public bool Deleted;
    }

    /// <summary>
    /// Stand-in only. One instance serves every request, one at a time.
    /// </summary>
    internal class Crm
    {
        private const int PageSize = 100;
        private static readonly string[] operations =
        {
            "logout", "describe", "listtypes", "query", "retrieve", "create", "update", "revise",
            "wsapp_register", "wsapp_deregister", "wsapp_get", "wsapp_put", "wsapp_map",
        };

        private static readonly string[] systemKeys = { "id", "modifiedtime", "_id", "_modifiedtime" };

        private readonly Dictionary<string, object[]> users = new Dictionary<string, object[]>();
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private readonly Dictionary<string, Module> modules = new Dictionary<string, Module>();
        private readonly Dictionary<string, Record> records = new Dictionary<string, Record>();
        // Sync key -> (Outlook entry id -> CRM id).
        private readonly Dictionary<string, Dictionary<string, string>> maps = new Dictionary<string, Dictionary<string, string>>();
        private readonly string version;
        private long counter;

        public Crm(string dataText)
        {
            Dictionary<string, object> data = (Dictionary<string, object>)Program.Decode(dataText);
            version = (string)data["version"];
            foreach (Dictionary<string, object> user in (object[])data["users"])
            {
                users[(string)user["userName"]] = new object[] { user["accessKey"], user["userId"] };
            }

            foreach (Dictionary<string, object> m in (object[])data["modules"])
            {
                Module module = new Module { Name = (string)m["name"], Label = (string)m["label"], Prefix = (string)m["idPrefix"], Info = m };
                foreach (Dictionary<string, object> f in (object[])m["fields"])
                {
                    module.Fields.Add(new Field
                    {
                        Name = (string)f["name"],
                        Label = (string)f["label"],
                        Type = (string)f["type"],
                        Mandatory = f.ContainsKey("mandatory") && (bool)f["mandatory"],
                        Default = f.ContainsKey("default") ? (string)f["default"] : string.Empty,
                    });
                }

                modules[module.Name] = module;
            }

            foreach (Dictionary<string, object> r in (object[])data["records"])
            {
                Record record = new Record { Module = GetModule((string)r["module"]), Id = (string)r["id"] };
                record.Module.LastNumber = Math.Max(record.Module.LastNumber, int.Parse(record.Id.Split('x')[1]));
                SetValues(record, (Dictionary<string, object>)r["values"]);
                record.Values["id"] = record.Id;
                Touch(record, null);
                records[record.Id] = record;
            }
        }

        public object Run(NameValueCollection form)
        {
            string operation = form["operation"] ?? string.Empty;
            if (operation == "getchallenge")
            {
                return GetChallenge(form["username"]);
            }

            if (operation == "login")
            {
                return Login(form["username"], form["accessKey"]);
            }

            string session = form["sessionName"] ?? string.Empty;
            if (!operations.Contains(operation))
            {
                throw new CrmException("UNKNOWN_OPERATION", "Unknown operation: " + operation);
            }

            if (!sessions.ContainsKey(session))
            {
                throw new CrmException("INVALID_SESSIONID", "Session identifier provided is invalid.");
            }

            switch (operation)
            {
                case "logout":
                    sessions.Remove(session);
                    return Map("message", "successfull");
                case "describe":
                    return Describe(GetModule(form["elementType"]));
                case "listtypes":
                    return ListTypes(form["fieldTypeList"]);
                case "query":
                    return Query(form["query"] ?? string.Empty);
                case "retrieve":
                    return Output(Find(form["id"]));
                case "create":
                    return Create(GetModule(form["elementType"]), Element(form["element"]), null);
                case "update":
                    return Update(Element(form["element"]), true);
                case "revise":
                    return Update(Element(form["element"]), false);
                case "wsapp_register":
                    string key = Guid.NewGuid().ToString("N");
                    maps[key] = new Dictionary<string, string>();
                    return Map("key", key);
                case "wsapp_deregister":
                    maps.Remove(form["key"] ?? string.Empty);
                    return Map("key", form["key"]);
                case "wsapp_get":
                    return SyncGet(form["key"], GetModule(form["module"]), form["token"]);
                case "wsapp_put":
                    return SyncPut(form["key"], Rows(form["element"]));
                case "wsapp_map":
                    return SyncMap(form["key"], Rows(form["element"]));
                default:
                    throw new CrmException("UNKNOWN_OPERATION", "Unknown operation: " + operation);
            }
        }

        private static Dictionary<string, object> Map(params object[] pairs)
        {
            Dictionary<string, object> map = new Dictionary<string, object>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                map[(string)pairs[i]] = pairs[i + 1];
            }

            return map;
        }

        private static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private object GetChallenge(string userName)
        {
            if (userName == null || !users.ContainsKey(userName))
            {
                throw new CrmException("INVALID_USER_CREDENTIALS", "Invalid username or password");
            }

            string token = Guid.NewGuid().ToString("N").Substring(0, 13);
            tokens[userName] = token;
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            return Map("token", token, "serverTime", now, "expireTime", now + 300);
        }

        private object Login(string userName, string accessKey)
        {
            string token;
            if (userName == null || !users.ContainsKey(userName) || !tokens.TryGetValue(userName, out token)
                || !string.Equals(Md5(token + (string)users[userName][0]), accessKey ?? string.Empty, StringComparison.OrdinalIgnoreCase))
            {
                throw new CrmException("INVALID_USER_CREDENTIALS", "Invalid username or password");
            }

            tokens.Remove(userName);
            string session = Guid.NewGuid().ToString("N");
            string userId = (string)users[userName][1];
            sessions[session] = userId;
            return Map("sessionName", session, "userId", userId, "version", "0.22", "norvivoVersion", version);
        }

        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        private Module GetModule(string name)
        {
            Module module;
            if (name == null || !modules.TryGetValue(name, out module))
            {
                throw new CrmException("ACCESS_DENIED", "Permission to perform the operation is denied for name");
            }

            return module;
        }

        private object Describe(Module module)
        {
            Dictionary<string, object> result = Map("label", module.Label, "name", module.Name, "idPrefix", module.Prefix);
            foreach (string key in new[] { "createable", "updateable", "deleteable", "retrieveable", "isEntity" })
            {
                result[key] = module.Info[key];
            }

            result["fields"] = module.Fields.Select(f => Map("name", f.Name, "label", f.Label, "mandatory", f.Mandatory, "type", Map("name", f.Type), "default", f.Default)).ToList();
            return result;
        }

        private object ListTypes(string fieldTypeList)
        {
            object[] wanted = string.IsNullOrEmpty(fieldTypeList) ? new object[0] : (Program.Decode(fieldTypeList) as object[] ?? new object[0]);
            Dictionary<string, object> information = new Dictionary<string, object>();
            foreach (Module module in modules.Values)
            {
                if (wanted.Length == 0 || module.Fields.Any(f => wanted.Contains(f.Type)))
                {
                    information[module.Name] = Map("label", module.Label, "isEntity", module.Info["isEntity"]);
                }
            }

            return Map("types", information.Keys.ToList(), "information", information);
        }

        /// <summary>
        /// SELECT * From Module [WHERE field LIKE 'pattern' (or|and field LIKE 'pattern')...] ;
        /// with '' for a quote inside a literal; LIKE is case-insensitive, % and _ are wildcards.
        /// </summary>
        private object Query(string query)
        {
            Match match = Regex.Match(query, @"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+(.*?))?\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success)
            {
                throw new CrmException("QUERY_SYNTAX_ERROR", "Syntax error in query: " + query);
            }

            Module module = GetModule(match.Groups[1].Value);
            // Groups joined by "or"; inside a group, conditions joined by "and".
            List<List<KeyValuePair<string, Regex>>> groups = new List<List<KeyValuePair<string, Regex>>>();
            string rest = match.Groups[2].Value;
            Regex condition = new Regex(@"^\s*(\w+)\s+(like|=)\s+'((?:[^']|'')*)'\s*(?:(or|and)\b|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            List<KeyValuePair<string, Regex>> current = new List<KeyValuePair<string, Regex>>();
            while (rest.Trim().Length > 0)
            {
                Match c = condition.Match(rest);
                if (!c.Success)
                {
                    throw new CrmException("QUERY_SYNTAX_ERROR", "Syntax error in query near: " + rest);
                }

                string literal = c.Groups[3].Value.Replace("''", "'");
                string pattern = c.Groups[2].Value == "="
                    ? Regex.Escape(literal)
                    : string.Concat(literal.Select(ch => ch == '%' ? ".*" : ch == '_' ? "." : Regex.Escape(ch.ToString())));
                current.Add(new KeyValuePair<string, Regex>(c.Groups[1].Value, new Regex("^" + pattern + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline)));
                if (!c.Groups[4].Value.Equals("and", StringComparison.OrdinalIgnoreCase))
                {
                    groups.Add(current);
                    current = new List<KeyValuePair<string, Regex>>();
                }

                rest = rest.Substring(c.Length);
            }

            return records.Values
                .Where(r => !r.Deleted && r.Module == module)
                .Where(r => groups.Count == 0 || groups.Any(g => g.All(kv => r.Values.ContainsKey(kv.Key) && r.Values[kv.Key] is string && kv.Value.IsMatch((string)r.Values[kv.Key]))))
                .Select(r => Output(r))
                .ToList();
        }

        private static Dictionary<string, object> Element(string text)
        {
            Dictionary<string, object> element = string.IsNullOrEmpty(text) ? null : Program.Decode(text) as Dictionary<string, object>;
            if (element == null)
            {
                throw new CrmException("INVALID_PARAMETER", "element is not a JSON object");
            }

            return element;
        }

        private static object[] Rows(string text)
        {
            object decoded = string.IsNullOrEmpty(text) ? new object[0] : Program.Decode(text);
            if (decoded is Dictionary<string, object>)
            {
                return ((Dictionary<string, object>)decoded).Values.ToArray();
            }

            return decoded as object[] ?? new object[0];
        }

        private Record Find(string id)
        {
            Record record;
            if (id == null || !records.TryGetValue(id, out record) || record.Deleted)
            {
                throw new CrmException("RECORD_NOT_FOUND", "Record you are trying to access is not found");
            }

            return record;
        }

        private static Dictionary<string, object> Output(Record record)
        {
            return new Dictionary<string, object>(record.Values);
        }

        /// <summary>
        /// Values are kept as strings; Events attendees as a list of {name, email}; other
        /// objects and arrays (an email's attachments) as given.
        /// </summary>
        private static void SetValues(Record record, Dictionary<string, object> values)
        {
            foreach (KeyValuePair<string, object> pair in values)
            {
                if (systemKeys.Contains(pair.Key))
                {
                    continue;
                }

                object value = pair.Value;
                if (pair.Key == "attendees" && record.Module.Name == "Events")
                {
                    // {index: address} comes in the order of its indexes.
                    IEnumerable items = value is Dictionary<string, object>
                        ? ((Dictionary<string, object>)value).OrderBy(p => p.Key.Length).ThenBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Value)
                        : value is string ? new object[] { value } : value as IEnumerable ?? new object[0];
                    List<object> attendees = new List<object>();
                    foreach (object item in items)
                    {
                        Dictionary<string, object> person = item as Dictionary<string, object>;
                        string email = person != null ? Convert.ToString(person.ContainsKey("email") ? person["email"] : null) : Convert.ToString(item);
                        string name = person != null && person.ContainsKey("name") ? Convert.ToString(person["name"]) : email;
                        if (!string.IsNullOrEmpty(email))
                        {
                            attendees.Add(Map("name", string.IsNullOrEmpty(name) ? email : name, "email", email));
                        }
                    }

                    if (attendees.Count > 0)
                    {
                        record.Values["attendees"] = attendees;
                    }
                    else
                    {
                        record.Values.Remove("attendees");
                    }
                }
                else if (value == null)
                {
                    record.Values[pair.Key] = string.Empty;
                }
                else if (value is bool)
                {
                    record.Values[pair.Key] = (bool)value ? "1" : "0";
                }
                else if (value is IConvertible && !(value is string))
                {
                    record.Values[pair.Key] = ((IConvertible)value).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    record.Values[pair.Key] = value;
                }
            }
        }

        private static void CheckMandatory(Module module, Dictionary<string, object> values)
        {
            List<string> missing = new List<string>();
            foreach (Field field in module.Fields.Where(f => f.Mandatory))
            {
                string name = field.Name;
                if (module.Name == "Events" && (name == "date_start" || name == "due_date") && IsEmpty(values, name))
                {
                    name = name == "date_start" ? "start_time" : "end_time";
                }

                if (IsEmpty(values, name))
                {
                    missing.Add(field.Name);
                }
            }

            if (missing.Count > 0)
            {
                throw new CrmException("MANDATORY_FIELDS_MISSING", module.Name + ": " + string.Join(", ", missing) + " cannot be empty");
            }
        }

        private static bool IsEmpty(Dictionary<string, object> values, string name)
        {
            object value;
            return !values.TryGetValue(name, out value) || value == null || (value is string && ((string)value).Trim().Length == 0);
        }

        private void Touch(Record record, string byKey)
        {
            record.Stamp = ++counter;
            record.ByKey = byKey;
            record.Values["modifiedtime"] = Now();
        }

        /// <summary>
        /// Builds a new record (defaults, then the given values, then autogenerated numbers) and
        /// stores it unless dryRun; throws when a mandatory field stays empty.
        /// </summary>
        private Record NewRecord(Module module, Dictionary<string, object> values, string byKey, bool dryRun)
        {
            Record record = new Record { Module = module };
            foreach (Field field in module.Fields)
            {
                record.Values[field.Name] = field.Default;
            }

            SetValues(record, values);
            int number = module.LastNumber + 1;
            foreach (Field field in module.Fields.Where(f => f.Type == "autogenerated"))
            {
                record.Values[field.Name] = field.Default + number;
            }

            CheckMandatory(module, record.Values);
            if (!dryRun)
            {
                module.LastNumber = number;
                record.Id = module.Prefix + "x" + number;
                record.Values["id"] = record.Id;
                Touch(record, byKey);
                records[record.Id] = record;
            }

            return record;
        }

        private Dictionary<string, object> Create(Module module, Dictionary<string, object> element, string byKey)
        {
            return Output(NewRecord(module, element, byKey, false));
        }

        /// <summary>
        /// update replaces the values (fields left out take their default, the id and numbers
        /// stay); revise changes only the given fields. Throws before changing anything.
        /// </summary>
        private Dictionary<string, object> Update(Dictionary<string, object> element, bool replace)
        {
            Record record = Find(element.ContainsKey("id") ? Convert.ToString(element["id"]) : null);
            Record changed = Merge(record, element, replace);
            record.Values = changed.Values;
            Touch(record, null);
            return Output(record);
        }

        private static Record Merge(Record record, Dictionary<string, object> values, bool replace)
        {
            Record changed = new Record { Module = record.Module, Id = record.Id, Values = new Dictionary<string, object>(record.Values) };
            if (replace)
            {
                foreach (Field field in record.Module.Fields.Where(f => f.Type != "autogenerated"))
                {
                    changed.Values[field.Name] = field.Default;
                }

                changed.Values.Remove("attendees");
            }

            SetValues(changed, values);
            CheckMandatory(changed.Module, changed.Values);
            return changed;
        }

        private Dictionary<string, string> SyncMapping(string key)
        {
            Dictionary<string, string> mapping;
            if (key == null || !maps.TryGetValue(key, out mapping))
            {
                throw new CrmException("WSAPP04", "Invalid sync key");
            }

            return mapping;
        }

        private static string ClientIdOf(Dictionary<string, string> mapping, string crmId)
        {
            return mapping.Where(m => m.Value == crmId).Select(m => m.Key).FirstOrDefault();
        }

        /// <summary>
        /// Changes of the module after token (a change counter), oldest first, at most one page,
        /// leaving out the changes this key put itself.
        /// </summary>
        private object SyncGet(string key, Module module, string tokenText)
        {
            Dictionary<string, string> mapping = SyncMapping(key);
            long token;
            long.TryParse(tokenText, NumberStyles.Integer, CultureInfo.InvariantCulture, out token);
            List<object> created = new List<object>(), updated = new List<object>(), deleted = new List<object>();
            long last = token;
            bool more = false;
            int count = 0;
            foreach (Record record in records.Values.Where(r => r.Module == module && r.Stamp > token && r.ByKey != key).OrderBy(r => r.Stamp))
            {
                string clientId = ClientIdOf(mapping, record.Id);
                if (record.Deleted && clientId == null)
                {
                    continue;
                }

                if (count == PageSize)
                {
                    more = true;
                    break;
                }

                count++;
                last = record.Stamp;
                if (record.Deleted)
                {
                    deleted.Add(clientId);
                    continue;
                }

                Dictionary<string, object> row = Output(record);
                row["_id"] = record.Id;
                row["_modifiedtime"] = record.Values["modifiedtime"];
                if (clientId == null)
                {
                    row.Remove("id");
                    created.Add(row);
                }
                else
                {
                    row["id"] = clientId;
                    updated.Add(row);
                }
            }

            if (!more)
            {
                last = Math.Max(token, counter);
            }

            return Map("created", created, "updated", updated, "deleted", deleted, "lastModifiedTime", last, "more", more);
        }

        /// <summary>
        /// Rows {id, module, mode, values, crmid?}: all rows are checked before any is applied.
        /// </summary>
        private object SyncPut(string key, object[] rows)
        {
            Dictionary<string, string> mapping = SyncMapping(key);
            List<object> created = new List<object>(), updated = new List<object>(), deleted = new List<object>();
            for (int pass = 0; pass < 2; pass++)
            {
                bool apply = pass == 1;
                foreach (object item in rows)
                {
                    Dictionary<string, object> row = item as Dictionary<string, object>;
                    if (row == null)
                    {
                        throw new CrmException("INVALID_PARAMETER", "each row must be a JSON object");
                    }

                    string clientId = Convert.ToString(row.ContainsKey("id") ? row["id"] : null);
                    string mode = Convert.ToString(row.ContainsKey("mode") ? row["mode"] : null);
                    string crmId;
                    Record target = null;
                    if (mapping.TryGetValue(clientId ?? string.Empty, out crmId) && records.ContainsKey(crmId) && !records[crmId].Deleted)
                    {
                        target = records[crmId];
                    }

                    if (mode == "delete")
                    {
                        if (apply && target != null)
                        {
                            target.Deleted = true;
                            Touch(target, key);
                            deleted.Add(clientId);
                        }

                        if (apply)
                        {
                            mapping.Remove(clientId ?? string.Empty);
                        }

                        continue;
                    }

                    Module module = GetModule(Convert.ToString(row.ContainsKey("module") ? row["module"] : null));
                    Dictionary<string, object> values = (row.ContainsKey("values") ? row["values"] : null) as Dictionary<string, object> ?? new Dictionary<string, object>();
                    string duplicateOf = Convert.ToString(row.ContainsKey("crmid") ? row["crmid"] : null);
                    if (target == null && !string.IsNullOrEmpty(duplicateOf) && records.ContainsKey(duplicateOf) && !records[duplicateOf].Deleted)
                    {
                        target = records[duplicateOf];
                    }

                    if (target == null)
                    {
                        Record record = NewRecord(module, values, key, !apply);
                        if (apply)
                        {
                            Remap(mapping, clientId, record.Id);
                            created.Add(Map("id", clientId, "_id", record.Id, "modifiedtime", record.Values["modifiedtime"]));
                        }
                    }
                    else
                    {
                        Record changed = Merge(target, values, false);
                        if (apply)
                        {
                            target.Values = changed.Values;
                            Touch(target, key);
                            Remap(mapping, clientId, target.Id);
                            updated.Add(Map("id", clientId, "_id", target.Id, "modifiedtime", target.Values["modifiedtime"]));
                        }
                    }
                }
            }

            return Map("created", created, "updated", updated, "deleted", deleted);
        }

        private static void Remap(Dictionary<string, string> mapping, string clientId, string crmId)
        {
            foreach (string other in mapping.Where(m => m.Value == crmId).Select(m => m.Key).ToList())
            {
                mapping.Remove(other);
            }

            if (!string.IsNullOrEmpty(clientId))
            {
                mapping[clientId] = crmId;
            }
        }

        /// <summary>
        /// Rows {clientid, mode, values:{serverid, ...}}: "create" maps, "update" keeps, anything
        /// else drops the clientid's mapping.
        /// </summary>
        private object SyncMap(string key, object[] rows)
        {
            Dictionary<string, string> mapping = SyncMapping(key);
            int mapped = 0, dropped = 0;
            foreach (Dictionary<string, object> row in rows.OfType<Dictionary<string, object>>())
            {
                string clientId = Convert.ToString(row.ContainsKey("clientid") ? row["clientid"] : null) ?? string.Empty;
                string mode = Convert.ToString(row.ContainsKey("mode") ? row["mode"] : null);
                Dictionary<string, object> values = (row.ContainsKey("values") ? row["values"] : null) as Dictionary<string, object>;
                string serverId = values != null && values.ContainsKey("serverid") ? Convert.ToString(values["serverid"]) : null;
                if (mode == "create" && !string.IsNullOrEmpty(serverId))
                {
                    Remap(mapping, clientId, serverId);
                    mapped++;
                }
                else if (mode != "update" && mode != "create")
                {
                    dropped += mapping.Remove(clientId) ? 1 : 0;
                }
            }

            return Map("mapped", mapped, "dropped", dropped);
        }
    }
}
