// Stand-in for the content service that every API call of CalraRel talks to (config.xml apiHeadURL).
// The real service can't be had here; this small replacement listens on 127.0.0.1 at the port it is
// given and answers every request DalnoVel.API builds, in the XML shapes that Basic.cs, Content.cs
// and Common.cs read, computed from the request and from data.xml beside it.
// Start: mono ZendenexServer.exe [port]   (default 8088)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;

namespace ZendenexServer
{
    public class Server
    {
        readonly HttpListener listener = new HttpListener();
        readonly Service service;

        public string BaseUrl { get; private set; }

        public static void Main(string[] args)
        {
            Server server = Start(args.Length > 0 ? int.Parse(args[0]) : 8088);
            Console.WriteLine("ZendenexServer listening on " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }

        public static Server Start(int port)
        {
            return new Server(port, Path.GetDirectoryName(new Uri(typeof(Server).Assembly.CodeBase).LocalPath));
        }

        Server(int port, string dir)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            service = new Service(dir, BaseUrl);
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(delegate { Answer(ctx); });
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            try
            {
                Reply reply = service.Handle(Request.Read(ctx.Request));
                byte[] body = reply.Body;
                // Answers are gzip-encoded whenever the request accepts gzip, as WebIF's do.
                if ((ctx.Request.Headers["Accept-Encoding"] ?? "").Contains("gzip"))
                {
                    MemoryStream packed = new MemoryStream();
                    using (GZipStream gz = new GZipStream(packed, CompressionMode.Compress, true))
                        gz.Write(body, 0, body.Length);
                    body = packed.ToArray();
                    ctx.Response.AddHeader("Content-Encoding", "gzip");
                }
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = reply.ContentType;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                ctx.Response.StatusCode = 500;
            }
            finally
            {
                ctx.Response.Close();
            }
        }
    }

    /// <summary>
    /// A request's path and parameters: the query string, a form body (WebIF posts URLs over 500
    /// characters that way) and the fields and files of a multipart upload.
    /// </summary>
    public class Request
    {
        public string Path;
        public string RawQuery = "";
        public Dictionary<string, string> Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<KeyValuePair<string, byte[]>> Files = new List<KeyValuePair<string, byte[]>>();

        public string this[string key]
        {
            get { string v; return Params.TryGetValue(key, out v) ? v : ""; }
        }

        public static Request Read(HttpListenerRequest r)
        {
            Request q = new Request();
            string raw = r.RawUrl;
            int mark = raw.IndexOf('?');
            q.Path = Uri.UnescapeDataString(mark < 0 ? raw : raw.Substring(0, mark)).ToLowerInvariant();
            q.RawQuery = mark < 0 ? "" : raw.Substring(mark + 1);
            if (r.HasEntityBody)
            {
                MemoryStream body = new MemoryStream();
                r.InputStream.CopyTo(body);
                string type = r.ContentType ?? "";
                if (type.StartsWith("multipart/form-data"))
                    q.ReadMultipart(body.ToArray(), type.Substring(type.IndexOf("boundary=") + 9));
                else
                    q.RawQuery += "&" + Encoding.UTF8.GetString(body.ToArray());
            }
            foreach (string pair in q.RawQuery.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                    q.Params[Decode(pair.Substring(0, eq))] = Decode(pair.Substring(eq + 1));
            }
            return q;
        }

        static string Decode(string s)
        {
            try { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
            catch (Exception) { return s; }
        }

        /// <summary>
        /// Parts are separated by CRLF "--" boundary; each has its headers, a blank line and its
        /// content. Bytes go through Latin-1 so that file contents keep every byte.
        /// </summary>
        void ReadMultipart(byte[] body, string boundary)
        {
            Encoding latin1 = Encoding.GetEncoding(28591);
            foreach (string part in latin1.GetString(body).Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                int headEnd = part.IndexOf("\r\n\r\n");
                if (headEnd < 0)
                    continue;
                string head = part.Substring(0, headEnd);
                string content = part.Substring(headEnd + 4);
                if (content.EndsWith("\r\n"))
                    content = content.Substring(0, content.Length - 2);
                string name = Between(head, "name=\"", "\"");
                if (head.Contains("filename=\""))
                    Files.Add(new KeyValuePair<string, byte[]>(Between(head, "filename=\"", "\""), latin1.GetBytes(content)));
                else if (name != "")
                    Params[name] = Encoding.UTF8.GetString(latin1.GetBytes(content));
            }
        }

        public static string Between(string s, string start, string end)
        {
            int a = s.IndexOf(start);
            if (a < 0)
                return "";
            a += start.Length;
            int b = s.IndexOf(end, a);
            return b < 0 ? s.Substring(a) : s.Substring(a, b - a);
        }
    }

    public class Reply
    {
        public int Status = 200;
        public string ContentType = "text/xml; charset=utf-8";
        public byte[] Body;
    }
}
