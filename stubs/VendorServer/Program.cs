// Stand-in for the payments app's outside web services and mail server: the payment gateway, the
// vendor API, the mobile API, the update server (HTTP on 127.0.0.1:8085) and an SMTP server (127.0.0.1:25).
// It works on its own data file (vendordata.json) and update folder (updates/), both beside the exe.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace VendorServer
{
    /// <summary>
    /// A reply to one HTTP request.
    /// </summary>
    public class Reply
    {
        public int Status = 200;
        public string ContentType = "text/plain";
        public byte[] Body = new byte[0];

        public static Reply Text(int status, string text, string contentType = "text/plain")
        {
            return new Reply { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
        }

        public static Reply Json(int status, JToken json)
        {
            return Text(status, json.ToString(Newtonsoft.Json.Formatting.None), "application/json");
        }
    }

    /// <summary>
    /// One HTTP request, its query and body already read.
    /// </summary>
    public class Request
    {
        public string Method;
        public string Path;
        public NameValueCollection Query;
        public NameValueCollection Headers;
        public string Body;

        /// <summary>
        /// The form fields of a url-encoded body.
        /// </summary>
        public NameValueCollection Form
        {
            get { return HttpUtility.ParseQueryString(Body ?? ""); }
        }
    }

    public static class Program
    {
        /// <summary>
        /// Guards the data: one request works on it at a time.
        /// </summary>
        public static readonly object Sync = new object();

        public static string BaseDir = AppDomain.CurrentDomain.BaseDirectory;

        public static int Main(string[] args)
        {
            string dataFile = args.Length > 0 ? args[0] : Path.Combine(BaseDir, "vendordata.json");
            JObject data = JObject.Parse(File.ReadAllText(dataFile));
            Gateway gateway = new Gateway((JObject)data["gateway"]);
            VendorApi api = new VendorApi((JObject)data["api"], (JObject)data["mobile"]);
            Updates updates = new Updates(Path.Combine(BaseDir, "updates"));

            try
            {
                new SmtpSink(Path.Combine(BaseDir, "mail")).Start();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("SMTP sink not started on 127.0.0.1:25: " + ex.Message);
            }

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8085/");
            listener.Start();
            Console.WriteLine("Vendor stand-in on http://127.0.0.1:8085/ with " + dataFile);

            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx, gateway, api, updates));
            }
        }

        private static void Serve(HttpListenerContext ctx, Gateway gateway, VendorApi api, Updates updates)
        {
            Reply reply;
            try
            {
                Request req = new Request();
                req.Method = ctx.Request.HttpMethod;
                req.Path = ctx.Request.Url.AbsolutePath;
                req.Query = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
                req.Headers = ctx.Request.Headers;
                using (StreamReader rdr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    req.Body = rdr.ReadToEnd();
                }

                lock (Sync)
                {
                    if (req.Path.StartsWith("/trusteeapi/") || req.Path.StartsWith("/query"))
                    {
                        reply = gateway.Handle(req);
                    }
                    else if (req.Path.StartsWith("/v2/") || req.Path.StartsWith("/api/v3/"))
                    {
                        reply = api.Handle(req);
                    }
                    else
                    {
                        reply = updates.Handle(req);
                    }
                }
                Console.WriteLine(req.Method + " " + req.Path + " -> " + reply.Status);
            }
            catch (Exception ex)
            {
                reply = Reply.Text(500, "error: " + ex.Message);
            }

            try
            {
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = reply.ContentType;
                ctx.Response.ContentLength64 = reply.Body.Length;
                ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Reply failed: " + ex.Message);
            }
        }
    }
}
