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
using Dict = System.Collections.Generic.Dictionary<string, object>;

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
        public Dict Info;
        public List<Field> Fields = new List<Field>();
        public int LastNumber;
    }

    internal class Record
    {
        public Module Module;
        public string Id, ByKey;
        public Dict Values = new Dict();
        public long Stamp;
        public bool Deleted;
    }

    // One instance serves every request, one at a time. Every change to a record stamps it with
    // the next value of a change counter; sync tokens are such stamps.
    internal class Crm
    {
        private const int PageSize = 100;
        private static readonly string[] operations = { "describe", "listtypes", "query", "create", "update", "revise", "wsapp_register", "wsapp_deregister", "wsapp_get", "wsapp_put", "wsapp_map" };

        private static readonly string[] systemKeys = { "id", "modifiedtime", "_id", "_modifiedtime" };
        private readonly Dictionary<string, string[]> users = new Dictionary<string, string[]>();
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
            Dict data = (Dict)Program.Decode(dataText);
            version = (string)data["version"];
            foreach (Dict user in (object[])data["users"])
            {
                users[(string)user["userName"]] = new[] { (string)user["accessKey"], (string)user["userId"] };
            }

            foreach (Dict m in (object[])data["modules"])
            {
                Module module = new Module { Name = (string)m["name"], Label = (string)m["label"], Prefix = (string)m["idPrefix"], Info = m };
                foreach (object[] f in (object[])m["fields"])
                {
                    // [name, label, type, mandatory (false), default ("")]
                    module.Fields.Add(new Field { Name = (string)f[0], Label = (string)f[1], Type = (string)f[2], Mandatory = f.Length > 3 && (bool)f[3], Default = f.Length > 4 ? (string)f[4] : string.Empty });
                }

                modules[module.Name] = module;
            }

            // Starting records count as changed at stamps 1..n, in file order.
            foreach (Dict r in (object[])data["records"])
            {
                Record record = new Record { Module = GetModule((string)r["module"]), Id = (string)r["id"] };
                record.Module.LastNumber = Math.Max(record.Module.LastNumber, int.Parse(record.Id.Split('x')[1]));
                record.Module.Fields.ForEach(f => record.Values[f.Name] = f.Default);
                SetValues(record, (Dict)r["values"]);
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

            if (!operations.Contains(operation))
            {
                throw new CrmException("UNKNOWN_OPERATION", "Unknown operation: " + operation);
            }

            if (!sessions.ContainsKey(form["sessionName"] ?? string.Empty))
            {
                throw new CrmException("INVALID_SESSIONID", "Session identifier provided is invalid.");
            }

            switch (operation)
            {
                case "describe":
                    return Describe(GetModule(form["elementType"]));
                case "listtypes":
                    return ListTypes(form["fieldTypeList"]);
                case "query":
                    return Query(form["query"] ?? string.Empty);
                case "create":
                    return new Dict(NewRecord(GetModule(form["elementType"]), Element(form["element"]), null).Values);
                case "update":
                case "revise":
                    Dict element = Element(form["element"]);
                    Record record = Find(Str(element, "id"));
                    record.Values = Merge(record, element, operation == "update");
                    Touch(record, null);
                    return new Dict(record.Values);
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
                default:
                    return SyncMap(form["key"], Rows(form["element"]));
            }
        }

        private static Dict Map(params object[] pairs)
        {
            Dict map = new Dict();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                map[(string)pairs[i]] = pairs[i + 1];
            }

            return map;
        }

        private static string Str(Dict map, string key)
        {
            object value;
            return map.TryGetValue(key, out value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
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

        // accessKey = lower-case hex MD5 of the last challenge token + the user's access key.
        private object Login(string userName, string accessKey)
        {
            string token;
            if (userName == null || !tokens.TryGetValue(userName, out token) || accessKey != Md5(token + users[userName][0]))
            {
                throw new CrmException("INVALID_USER_CREDENTIALS", "Invalid username or password");
            }

            tokens.Remove(userName);
            string session = Guid.NewGuid().ToString("N");
            sessions[session] = users[userName][1];
            return Map("sessionName", session, "userId", users[userName][1], "version", "0.22", "norvivoVersion", version);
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
                throw new CrmException("ACCESS_DENIED", "Permission to perform the operation is denied for " + name);
            }

            return module;
        }

        private object Describe(Module module)
        {
            Dict result = Map("label", module.Label, "name", module.Name, "idPrefix", module.Prefix);
            foreach (string key in new[] { "createable", "updateable", "deleteable", "retrieveable", "isEntity" })
            {
                result[key] = module.Info[key];
            }

            result["fields"] = module.Fields.Select(f => Map("name", f.Name, "label", f.Label, "mandatory", f.Mandatory, "type", Map("name", f.Type), "default", f.Default)).ToList();
            return result;
        }

        private object ListTypes(string fieldTypeList)
        {
            object[] wanted = (string.IsNullOrEmpty(fieldTypeList) ? null : Program.Decode(fieldTypeList) as object[]) ?? new object[0];
            Dict information = new Dict();
            foreach (Module module in modules.Values.Where(m => wanted.Length == 0 || m.Fields.Any(f => wanted.Contains(f.Type))))
            {
                information[module.Name] = Map("label", module.Label, "isEntity", module.Info["isEntity"]);
            }

            return Map("types", information.Keys.ToList(), "information", information);
        }

        // SELECT * From M [WHERE f LIKE 'p' [or|and f LIKE 'p']...] ; with '' for a quote; LIKE
        // ignores case, % and _ are wildcards, "and" binds tighter; an empty WHERE matches all.
        private object Query(string query)
        {
            Match match = Regex.Match(query, @"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+(.*?))?\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success)
            {
                throw new CrmException("QUERY_SYNTAX_ERROR", "Syntax error in query: " + query);
            }

            Module module = GetModule(match.Groups[1].Value);
            Regex condition = new Regex(@"^\s*(\w+)\s+like\s+'((?:[^']|'')*)'\s*(?:(or|and)\b|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            List<List<KeyValuePair<string, Regex>>> groups = new List<List<KeyValuePair<string, Regex>>>();
            List<KeyValuePair<string, Regex>> current = new List<KeyValuePair<string, Regex>>();
            string rest = match.Groups[2].Value;
            while (rest.Trim().Length > 0)
            {
                Match c = condition.Match(rest);
                if (!c.Success)
                {
                    throw new CrmException("QUERY_SYNTAX_ERROR", "Syntax error in query near: " + rest);
                }

                string pattern = string.Concat(c.Groups[2].Value.Replace("''", "'").Select(ch => ch == '%' ? ".*" : ch == '_' ? "." : Regex.Escape(ch.ToString())));
                current.Add(new KeyValuePair<string, Regex>(c.Groups[1].Value, new Regex("^" + pattern + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline)));
                if (!c.Groups[3].Value.Equals("and", StringComparison.OrdinalIgnoreCase))
                {
                    groups.Add(current);
                    current = new List<KeyValuePair<string, Regex>>();
                }

                rest = rest.Substring(c.Length);
            }

            return records.Values
                .Where(r => !r.Deleted && r.Module == module)
                .Where(r => groups.Count == 0 || groups.Any(g => g.All(kv => r.Values.ContainsKey(kv.Key) && r.Values[kv.Key] is string && kv.Value.IsMatch((string)r.Values[kv.Key]))))
                .Select(r => new Dict(r.Values))
                .ToList();
        }

        private static Dict Element(string text)
        {
            Dict element = string.IsNullOrEmpty(text) ? null : Program.Decode(text) as Dict;
            if (element == null)
            {
                throw new CrmException("INVALID_PARAMETER", "element is not a JSON object");
            }

            return element;
        }

        private static object[] Rows(string text)
        {
            object decoded = string.IsNullOrEmpty(text) ? null : Program.Decode(text);
            return decoded is Dict ? ((Dict)decoded).Values.ToArray() : decoded as object[] ?? new object[0];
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

        // Scalars are kept as strings (null as ""); Events attendees ({index: address} or a list)
        // as a list of {name, email}, dropped when empty; other objects and lists as given.
        private static void SetValues(Record record, Dict values)
        {
            foreach (KeyValuePair<string, object> pair in values.Where(p => !systemKeys.Contains(p.Key)))
            {
                object value = pair.Value;
                if (pair.Key == "attendees" && record.Module.Name == "Events")
                {
                    IEnumerable items = value is Dict
                        ? ((Dict)value).OrderBy(p => p.Key.Length).ThenBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Value)
                        : value is string ? new[] { value } : value as IEnumerable ?? new object[0];
                    List<object> attendees = new List<object>();
                    foreach (object item in items)
                    {
                        Dict person = item as Dict;
                        string email = person != null ? Str(person, "email") : Convert.ToString(item);
                        string name = (person != null ? Str(person, "name") : null) ?? email;
                        if (!string.IsNullOrEmpty(email))
                        {
                            attendees.Add(Map("name", name.Length > 0 ? name : email, "email", email));
                        }
                    }

                    record.Values.Remove("attendees");
                    if (attendees.Count > 0)
                    {
                        record.Values["attendees"] = attendees;
                    }
                }
                else if (value is bool)
                {
                    record.Values[pair.Key] = (bool)value ? "1" : "0";
                }
                else
                {
                    record.Values[pair.Key] = value is IConvertible || value == null ? Convert.ToString(value, CultureInfo.InvariantCulture) : value;
                }
            }
        }

        // A value under start_time / end_time (as the add-in sends them) fills date_start / due_date.
        private static void CheckMandatory(Module module, Dict values)
        {
            List<string> missing = new List<string>();
            foreach (Field field in module.Fields.Where(f => f.Mandatory))
            {
                bool empty = IsEmpty(values, field.Name);
                if (empty && (field.Name == "date_start" || field.Name == "due_date"))
                {
                    empty = IsEmpty(values, field.Name == "date_start" ? "start_time" : "end_time");
                }

                if (empty)
                {
                    missing.Add(field.Name);
                }
            }

            if (missing.Count > 0)
            {
                throw new CrmException("MANDATORY_FIELDS_MISSING", module.Name + ": " + string.Join(", ", missing) + " cannot be empty");
            }
        }

        private static bool IsEmpty(Dict values, string name)
        {
            object value;
            return !values.TryGetValue(name, out value) || value == null || (value is string && ((string)value).Trim().Length == 0);
        }

        private void Touch(Record record, string byKey)
        {
            record.Stamp = ++counter;
            record.ByKey = byKey;
            record.Values["modifiedtime"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        // Defaults, the given values, autogenerated numbers (default + number), stored. Throws
        // when a mandatory field stays empty.
        private Record NewRecord(Module module, Dict values, string byKey)
        {
            Record record = new Record { Module = module };
            module.Fields.ForEach(f => record.Values[f.Name] = f.Default);
            SetValues(record, values);
            int number = module.LastNumber + 1;
            module.Fields.Where(f => f.Type == "autogenerated").ToList().ForEach(f => record.Values[f.Name] = f.Default + number);
            CheckMandatory(module, record.Values);
            module.LastNumber = number;
            record.Id = module.Prefix + "x" + number;
            record.Values["id"] = record.Id;
            Touch(record, byKey);
            records[record.Id] = record;
            return record;
        }

        // The record's new values, not stored: replace = fields left out take their default (id
        // and autogenerated numbers stay), else only the given fields change.
        private static Dict Merge(Record record, Dict values, bool replace)
        {
            Record changed = new Record { Module = record.Module, Values = new Dict(record.Values) };
            if (replace)
            {
                record.Module.Fields.Where(f => f.Type != "autogenerated").ToList().ForEach(f => changed.Values[f.Name] = f.Default);
                changed.Values.Remove("attendees");
            }

            SetValues(changed, values);
            CheckMandatory(changed.Module, changed.Values);
            return changed.Values;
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

        // Changes of the module after token, oldest first, one page, without those this key put.
        // lastModifiedTime: the last stamp of a full page (more = true), else the counter.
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

                Dict row = new Dict(record.Values);
                row["_id"] = record.Id;
                row["_modifiedtime"] = record.Values["modifiedtime"];
                row.Remove("id");
                if (clientId == null)
                {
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

        // Rows {id, module, mode, values, crmid?}, each on its own, as a sync of independent
        // items is: a row whose mandatory values stay blank is skipped, the others are applied.
        private object SyncPut(string key, object[] rows)
        {
            Dictionary<string, string> mapping = SyncMapping(key);
            List<object> created = new List<object>(), updated = new List<object>(), deleted = new List<object>();
            foreach (Dict row in rows.OfType<Dict>())
            {
                string clientId = Str(row, "id") ?? string.Empty;
                string crmId;
                Record target = null;
                if (mapping.TryGetValue(clientId, out crmId) && records.ContainsKey(crmId) && !records[crmId].Deleted)
                {
                    target = records[crmId];
                }

                if (Str(row, "mode") == "delete")
                {
                    if (mapping.Remove(clientId) && target != null)
                    {
                        target.Deleted = true;
                        Touch(target, key);
                        deleted.Add(clientId);
                    }

                    continue;
                }

                Module module = GetModule(Str(row, "module"));
                Dict values = (row.ContainsKey("values") ? row["values"] : null) as Dict ?? new Dict();
                string duplicateOf = Str(row, "crmid");
                if (target == null && duplicateOf != null && records.ContainsKey(duplicateOf) && !records[duplicateOf].Deleted)
                {
                    target = records[duplicateOf];
                }

                try
                {
                    if (target == null)
                    {
                        target = NewRecord(module, values, key);
                        created.Add(Map("id", clientId, "_id", target.Id, "modifiedtime", target.Values["modifiedtime"]));
                    }
                    else
                    {
                        target.Values = Merge(target, values, false);
                        Touch(target, key);
                        updated.Add(Map("id", clientId, "_id", target.Id, "modifiedtime", target.Values["modifiedtime"]));
                    }
                }
                catch (CrmException e) when (e.Code == "MANDATORY_FIELDS_MISSING")
                {
                    continue;
                }

                Remap(mapping, clientId, target.Id);
            }

            return Map("created", created, "updated", updated, "deleted", deleted);
        }

        private static void Remap(Dictionary<string, string> mapping, string clientId, string crmId)
        {
            mapping.Where(m => m.Value == crmId).Select(m => m.Key).ToList().ForEach(other => mapping.Remove(other));
            if (clientId.Length > 0)
            {
                mapping[clientId] = crmId;
            }
        }

        // Rows {clientid, mode, values:{serverid, ...}}: "create" maps clientid to serverid,
        // "update" keeps the mapping, "delete" or no mode drops it.
        private object SyncMap(string key, object[] rows)
        {
            Dictionary<string, string> mapping = SyncMapping(key);
            int mapped = 0, dropped = 0;
            foreach (Dict row in rows.OfType<Dict>())
            {
                string clientId = Str(row, "clientid") ?? string.Empty;
                string mode = Str(row, "mode");
                Dict values = (row.ContainsKey("values") ? row["values"] : null) as Dict;
                string serverId = values != null ? Str(values, "serverid") : null;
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
