// The HTTP side of the stand-in server: serves the files of its folder by path (the query string
// is ignored, and so is the method: the register POST gets register.json), with the host
// placeholders of .json files filled in.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace StandIn
{
    internal class ConfigHttp
    {
        private readonly string dir;
        private readonly int port;
        private readonly int trackingPort;
        private readonly string host;
        private readonly HttpListener listener = new HttpListener();

        public ConfigHttp(string dir, string host, int port, int trackingPort)
        {
            this.dir = Path.GetFullPath(dir);
            this.host = host;
            this.port = port;
            this.trackingPort = trackingPort;
            listener.Prefixes.Add("http://" + host + ":" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    Task.Run(() => Serve(context));
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            string form = string.Empty;
            if (request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    form = " " + reader.ReadToEnd();
                }
            }
            string relative = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
            string path = Path.GetFullPath(Path.Combine(dir, relative));
            byte[] body;
            if (path.StartsWith(dir + Path.DirectorySeparatorChar) && File.Exists(path))
            {
                if (path.EndsWith(".json"))
                {
                    body = Encoding.UTF8.GetBytes(Fill(File.ReadAllText(path)));
                    response.ContentType = "application/json; charset=utf-8";
                }
                else
                {
                    body = File.ReadAllBytes(path);
                }
            }
            else
            {
                response.StatusCode = 404;
                body = Encoding.UTF8.GetBytes("not found");
            }
            Console.WriteLine("http " + request.HttpMethod + " " + request.Url.PathAndQuery + form + " -> " + response.StatusCode + " (" + body.Length + " bytes)");
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private string Fill(string text)
        {
            return text.Replace("{{HTTP}}", "http://" + host + ":" + port)
                .Replace("{{HOST}}", host)
                .Replace("{{TRACKING}}", "http://" + host + ":" + trackingPort);
        }
    }
}
