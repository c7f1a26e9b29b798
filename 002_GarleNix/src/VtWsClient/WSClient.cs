using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace GarleNix.VtWsClient
{
    /// <summary>
    /// Client of the CRM's web service: every call goes to &lt;url&gt;/webservice.php with the
    /// form field "operation". A failed answer throws an Exception whose Message is the error
    /// code.
    /// </summary>
    public class WSClient
    {
        private readonly string serviceUrl;
        private string sessionName;
        private string userId;

        public string norvivoVersion;

        public WSClient(string url)
        {
            string baseUrl = (url ?? string.Empty).Trim();
            if (baseUrl.EndsWith("webservice.php", StringComparison.OrdinalIgnoreCase))
            {
                serviceUrl = baseUrl;
            }
            else
            {
                serviceUrl = baseUrl.TrimEnd('/') + "/webservice.php";
            }
        }

        public string UserId
        {
            get { return userId; }
        }

        public string SessionName
        {
            get { return sessionName; }
        }

        public bool DoLogin(string userName, string accessKey)
        {
            NameValueCollection challengeData = new NameValueCollection();
            challengeData["operation"] = "getchallenge";
            challengeData["username"] = userName;
            Hashtable challenge = (Hashtable)Send(challengeData, "GET");
            string token = Convert.ToString(challenge["token"]);

            NameValueCollection loginData = new NameValueCollection();
            loginData["operation"] = "login";
            loginData["username"] = userName;
            loginData["accessKey"] = Md5Hex(token + accessKey);
            Hashtable login = (Hashtable)Send(loginData, "POST");

            sessionName = Convert.ToString(login["sessionName"]);
            userId = Convert.ToString(login["userId"]);
            norvivoVersion = Convert.ToString(login["norvivoVersion"] ?? login["version"]);
            return sessionName.Length > 0;
        }

        public Hashtable DoCreate(string module, Hashtable element)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data["elementType"] = module;
            data["element"] = ToJSONString(element);
            return (Hashtable)DoInvoke("create", data, "POST");
        }

        public Hashtable DoUpdate(Hashtable element)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data["element"] = ToJSONString(element);
            return (Hashtable)DoInvoke("update", data, "POST");
        }

        public Hashtable DoRevise(Hashtable element)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data["element"] = ToJSONString(element);
            return (Hashtable)DoInvoke("revise", data, "POST");
        }

        public ArrayList DoQuery(string query)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data["query"] = query;
            return (ArrayList)DoInvoke("query", data, "GET");
        }

        public Hashtable DoDescribe(string module)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data["elementType"] = module;
            return (Hashtable)DoInvoke("describe", data, "GET");
        }

        public Hashtable DoListTypes(ArrayList fieldTypeList)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data["fieldTypeList"] = ToJSONString(fieldTypeList ?? new ArrayList());
            return (Hashtable)DoInvoke("listtypes", data, "GET");
        }

        public object DoInvoke(string operation, Dictionary<string, string> postData, string method)
        {
            NameValueCollection data = new NameValueCollection();
            data["operation"] = operation;
            data["sessionName"] = sessionName ?? string.Empty;
            if (postData != null)
            {
                foreach (KeyValuePair<string, string> pair in postData)
                {
                    data[pair.Key] = pair.Value ?? string.Empty;
                }
            }

            return Send(data, method);
        }

        public string ToJSONString(object value)
        {
            return JSON.JsonEncode(value);
        }

        private object Send(NameValueCollection data, string method)
        {
            StringBuilder form = new StringBuilder();
            foreach (string key in data.AllKeys)
            {
                if (form.Length > 0)
                {
                    form.Append('&');
                }

                form.Append(HttpUtility.UrlEncode(key, Encoding.UTF8));
                form.Append('=');
                form.Append(HttpUtility.UrlEncode(data[key] ?? string.Empty, Encoding.UTF8));
            }

            string answer;
            using (WebClient web = new WebClient())
            {
                web.Encoding = Encoding.UTF8;
                if (string.Equals(method, "GET", StringComparison.OrdinalIgnoreCase))
                {
                    string separator = serviceUrl.Contains("?") ? "&" : "?";
                    answer = web.DownloadString(serviceUrl + separator + form);
                }
                else
                {
                    web.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    answer = web.UploadString(serviceUrl, "POST", form.ToString());
                }
            }

            Hashtable response = JSON.JsonDecode(answer) as Hashtable;
            if (response == null)
            {
                throw new Exception("INVALID_RESPONSE");
            }

            if (!(response["success"] is bool) || !(bool)response["success"])
            {
                Hashtable error = response["error"] as Hashtable;
                string code = error != null ? Convert.ToString(error["code"]) : "UNKNOWN_ERROR";
                throw new Exception(code);
            }

            return response["result"];
        }

        private static string Md5Hex(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }

                return sb.ToString();
            }
        }
    }
}
