// Stand-in for the product's update server (https://updates.example/), which can't be reached
// here. It serves the versions JSON array from a file over HTTP on 127.0.0.1, and points the
// product's fixed URL at itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    /// <summary>
    /// Answers GET /versions with the contents of the versions file and keeps the path and query
    /// of each request it served.
    /// </summary>
    public class UpdateServer : IDisposable
    {
        private const string PRODUCT_PREFIX = "https://updates.example/";

        private static readonly object registration = new object();
        private static volatile UpdateServer current;

        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> requests = new List<string>();
        private readonly string versionsFile;
        private readonly string address;

        /// <summary>
        /// Starts serving the file on a free port and sends requests for the product's URL here.
        /// </summary>
        public UpdateServer(string versionsFile)
        {
            this.versionsFile = versionsFile;

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            this.address = string.Format("http://127.0.0.1:{0}", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();

            this.listener.Prefixes.Add(this.address + "/");
            this.listener.Start();
            var thread = new Thread(() => this.Serve());
            thread.IsBackground = true;
            thread.Start();

            lock (registration)
            {
                // A prefix can be registered once per process; the creator follows the running stand-in.
                if (current == null)
                {
                    WebRequest.RegisterPrefix(PRODUCT_PREFIX, new Redirect());
                }

                current = this;
            }
        }

        /// <summary>
        /// Path and query of each request served so far, oldest first.
        /// </summary>
        public string[] Requests
        {
            get
            {
                lock (this.requests)
                {
                    return this.requests.ToArray();
                }
            }
        }

        public void Dispose()
        {
            this.listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                lock (this.requests)
                {
                    this.requests.Add(context.Request.Url.PathAndQuery);
                }

                var response = context.Response;
                if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/versions" && File.Exists(this.versionsFile))
                {
                    var body = Encoding.UTF8.GetBytes(File.ReadAllText(this.versionsFile));
                    response.ContentType = "application/json";
                    response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    response.StatusCode = 404;
                }

                response.Close();
            }
        }

        /// <summary>
        /// Creates each request for the product's URL with the same path and query on the running
        /// stand-in.
        /// </summary>
        private class Redirect : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                return WebRequest.Create(current.address + uri.PathAndQuery);
            }
        }
    }
}
