// Stand-in for the analytics collector server: an HTTP listener on 127.0.0.1 at the port its
// caller gives. It keeps the body of each POST and answers 200, or 500 while told to fail.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Scopa.Stubs
{
    public class Collector : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> bodies = new List<string>();
        private int failures;

        public Collector(int port)
        {
            Url = string.Format("http://127.0.0.1:{0}/", port);
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; private set; }

        /// <summary>The bodies of the posts answered 200, in arrival order.</summary>
        public List<string> Bodies
        {
            get { lock (bodies) return new List<string>(bodies); }
        }

        /// <summary>The next count posts are answered 500 and not kept.</summary>
        public void FailNext(int count)
        {
            lock (bodies) failures = count;
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                var status = 200;
                lock (bodies)
                {
                    if (failures > 0)
                    {
                        failures--;
                        status = 500;
                    }
                    else
                        bodies.Add(body);
                }
                context.Response.StatusCode = status;
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
