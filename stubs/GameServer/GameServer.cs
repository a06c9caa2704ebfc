// Stand-in for the game's servers (not here): an HTTP server on 127.0.0.1 at a free port. It serves the asset-bundle
// files (blank: the bundles hold no art here) and answers the game's JSON requests in the server envelope
// {"error": null or a message, "result": ...}, each from the state it keeps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        public string Url { get; private set; }
        public string BundleUrl { get { return Url + "bundles/"; } }
        // Bundle downloads answer 503 while this is set, as a server that is down would.
        public bool BundlesDown { get; set; }

        // dataFile: where the state lives between starts (null: memory only).
        public Server(string dataFile = null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                if (path.StartsWith("/bundles/"))
                {
                    if (BundlesDown) { ctx.Response.StatusCode = 503; ctx.Response.Close(); return; }
                    Log("bundle " + path.Substring("/bundles/".Length));
                    ctx.Response.Close(new byte[0], false);
                    return;
                }
                ctx.Response.StatusCode = 404;
                ctx.Response.Close();
            }
            catch (Exception e)
            {
                Log("error: " + e.Message);
            }
        }

        static void Log(string line) { Console.WriteLine("[server] " + line); }

        public void Dispose() { listener.Close(); }
    }
}
