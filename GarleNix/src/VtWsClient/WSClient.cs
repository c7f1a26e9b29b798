/*
 * Wraps the CRM web service's HTTP interface. Each public call builds a dictionary of form fields,
 * and Send URL-encodes them after the operation name and the current session. Send then issues a
 * GET or POST through WebClient, decodes the JSON answer with JSON.JsonDecode, and returns its
 * result member or throws with the server's error code. DoLogin must run first: its session name
 * is then attached to every later call. Calls that carry records serialize their Hashtable or
 * ArrayList with ToJSONString before sending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
        /// <summary>
        /// Null until a login answers; while null, Send leaves the sessionName field out, which is
        /// how getchallenge and login go out.
        /// </summary>
        private string sessionName;
        private string userId;

        public string norvivoVersion;

        public WSClient(string url)
        {
            serviceUrl = (url ?? string.Empty).Trim().TrimEnd('/') + "/webservice.php";
        }

        public string UserId
        {
            get { return userId; }
        }

        /// <summary>
        /// getchallenge, then login with the lower-case hex MD5 of token + access key.
        /// </summary>
        public bool DoLogin(string userName, string accessKey)
        {
            // Cleared first so the challenge and login requests never carry an earlier session; if
            // either request throws, the client is left without a session.
            sessionName = null;
            Hashtable challenge = (Hashtable)Send("getchallenge", Data("username", userName), "GET");
            // Convert.ToString turns a missing token into "", so the hash would then cover the
            // access key alone.
            string token = Convert.ToString(challenge["token"]);
            Hashtable login = (Hashtable)Send("login", Data("username", userName, "accessKey", Md5Hex(token + accessKey)), "POST");

            sessionName = Convert.ToString(login["sessionName"]);
            userId = Convert.ToString(login["userId"]);
            norvivoVersion = Convert.ToString(login["norvivoVersion"]);
            // A missing sessionName converts to "", so a successful answer without one yields
            // false instead of an exception.
            return sessionName.Length > 0;
        }

        public Hashtable DoCreate(string module, Hashtable element)
        {
            // The element travels as one JSON string in the "element" field; a result that is not
            // a JSON object fails the cast.
            return (Hashtable)DoInvoke("create", Data("elementType", module, "element", ToJSONString(element)), "POST");
        }

        public Hashtable DoUpdate(Hashtable element)
        {
            return (Hashtable)DoInvoke("update", Data("element", ToJSONString(element)), "POST");
        }

        public Hashtable DoRevise(Hashtable element)
        {
            return (Hashtable)DoInvoke("revise", Data("element", ToJSONString(element)), "POST");
        }

        public ArrayList DoQuery(string query)
        {
            // Expects the result to decode as a JSON array, since it is cast to ArrayList.
            return (ArrayList)DoInvoke("query", Data("query", query), "GET");
        }

        public Hashtable DoDescribe(string module)
        {
            return (Hashtable)DoInvoke("describe", Data("elementType", module), "GET");
        }

        public Hashtable DoListTypes(ArrayList fieldTypeList)
        {
            return (Hashtable)DoInvoke("listtypes", Data("fieldTypeList", ToJSONString(fieldTypeList)), "GET");
        }

        private static Dictionary<string, string> Data(params string[] pairs)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            // Reads arguments as key/value pairs: an odd trailing key is ignored and a repeated
            // key keeps its last value, e.g. Data("a", "1", "b") gives {a: "1"}.
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                data[pairs[i]] = pairs[i + 1];
            }

            return data;
        }

        /// <summary>
        /// Sends the operation with sessionName and postData (null values as empty) by GET or
        /// POST and returns the answer's result.
        /// </summary>
        public object DoInvoke(string operation, Dictionary<string, string> postData, string method)
        {
            // Public route for operations without a wrapper; it shares Send's session handling and
            // error rules.
            return Send(operation, postData, method);
        }

        public string ToJSONString(object value)
        {
            return JSON.JsonEncode(value);
        }

        private object Send(string operation, Dictionary<string, string> data, string method)
        {
            // Fields go out in this order: operation, then sessionName if set, then the data in
            // dictionary enumeration order.
            StringBuilder form = new StringBuilder("operation=" + HttpUtility.UrlEncode(operation, Encoding.UTF8));
            if (sessionName != null)
            {
                form.Append("&sessionName=" + HttpUtility.UrlEncode(sessionName, Encoding.UTF8));
            }

            foreach (KeyValuePair<string, string> pair in data)
            {
                form.Append('&').Append(HttpUtility.UrlEncode(pair.Key, Encoding.UTF8));
                form.Append('=').Append(HttpUtility.UrlEncode(pair.Value ?? string.Empty, Encoding.UTF8));
            }

            string answer;
            using (WebClient web = new WebClient())
            {
                web.Encoding = Encoding.UTF8;
                // The method name is compared ignoring case, and anything other than GET is sent
                // as POST.
                if (string.Equals(method, "GET", StringComparison.OrdinalIgnoreCase))
                {
                    // For GET the whole encoded form, session included, becomes the query string.
                    answer = web.DownloadString(serviceUrl + "?" + form);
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

            // Only a JSON boolean true counts as success; a missing flag or the string "true"
            // fails.
            if (!(response["success"] is bool) || !(bool)response["success"])
            {
                Hashtable error = response["error"] as Hashtable;
                // Without an error object the message is UNKNOWN_ERROR; an error object lacking a
                // code gives an empty message.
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
                    // "x2" writes two lower-case hex digits per byte, so the 16-byte hash becomes
                    // 32 characters.
                    sb.Append(b.ToString("x2"));
                }

                return sb.ToString();
            }
        }
    }
}
