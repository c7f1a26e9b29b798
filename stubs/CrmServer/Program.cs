// A plain stand-in for norvivo CRM's web service (not the real thing): HTTP front end.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace CrmServer
{
    // An error answer of the web service; Code goes to the client.
    internal class CrmException : Exception
    {
        public readonly string Code;

        public CrmException(string code, string message) : base(message)
        {
            Code = code;
        }
    }

    internal static class Program
    {
        private static readonly JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        public static object Decode(string text)
        {
            return json.DeserializeObject(text);
        }

        // CrmServer.exe <port>: serves <url>/webservice.php (GET query or POST form) on 127.0.0.1.
        public static void Main(string[] args)
        {
            Crm crm = new Crm(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "crm-data.json"), Encoding.UTF8));
            string prefix = "http://127.0.0.1:" + int.Parse(args[0]) + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("listening on " + prefix);
            Console.Out.Flush();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    NameValueCollection form = HttpUtility.ParseQueryString(context.Request.Url.Query, Encoding.UTF8);
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        form.Add(HttpUtility.ParseQueryString(reader.ReadToEnd(), Encoding.UTF8));
                    }

                    Dictionary<string, object> answer = new Dictionary<string, object>();
                    try
                    {
                        object result = crm.Run(form);
                        answer["success"] = true;
                        answer["result"] = result;
                    }
                    catch (Exception e)
                    {
                        answer["success"] = false;
                        answer["error"] = new Dictionary<string, object> { { "code", e is CrmException ? ((CrmException)e).Code : "INTERNAL_SERVER_ERROR" }, { "message", e.Message } };
                    }

                    byte[] body = Encoding.UTF8.GetBytes(json.Serialize(answer));
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }
    }
}
