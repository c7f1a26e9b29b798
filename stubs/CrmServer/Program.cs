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
    /// <summary>
    /// Stand-in only. An error answer of the web service; Code goes to the client.
    /// </summary>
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
        private static readonly JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue, RecursionLimit = 200 };

        public static object Decode(string text)
        {
            return json.DeserializeObject(text);
        }

        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: CrmServer.exe <port>");
                return 2;
            }

            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "crm-data.json");
            Crm crm = new Crm(File.ReadAllText(dataFile, Encoding.UTF8));
            string prefix = "http://127.0.0.1:" + port + "/";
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
                    Handle(crm, context);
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

        private static void Handle(Crm crm, HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            NameValueCollection form = HttpUtility.ParseQueryString(request.Url.Query, Encoding.UTF8);
            if (request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    form.Add(HttpUtility.ParseQueryString(reader.ReadToEnd(), Encoding.UTF8));
                }
            }

            Dictionary<string, object> answer = new Dictionary<string, object>();
            int status = 200;
            if (!request.Url.AbsolutePath.EndsWith("/webservice.php", StringComparison.OrdinalIgnoreCase))
            {
                status = 404;
                answer["success"] = false;
                answer["error"] = Error("NOT_FOUND", "Only webservice.php is served here.");
            }
            else
            {
                try
                {
                    object result = crm.Run(form);
                    answer["success"] = true;
                    answer["result"] = result;
                }
                catch (CrmException e)
                {
                    answer["success"] = false;
                    answer["error"] = Error(e.Code, e.Message);
                }
                catch (Exception e)
                {
                    answer["success"] = false;
                    answer["error"] = Error("INTERNAL_SERVER_ERROR", e.Message);
                }
            }

            byte[] body = Encoding.UTF8.GetBytes(json.Serialize(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        private static Dictionary<string, object> Error(string code, string message)
        {
            Dictionary<string, object> error = new Dictionary<string, object>();
            error["code"] = code;
            error["message"] = message;
            return error;
        }
    }
}
