/*
 * Serves HTTP on a free loopback port for the SDK tests. The constructor starts an HttpListener
 * and a background loop. For each request, the loop copies the method, raw URL, Authorization and
 * Accept headers and the body into a Request. It appends that Request to Requests under a lock,
 * then answers with the status and body that Reply returns for it. Because the record is added
 * before the response is written, a client call that has returned can read its own request through
 * Last. Dispose closes the listener, which makes the blocking GetContext throw and the loop end.
 */
namespace NorbeVex.Tests.RestApiSDK
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;

    /// <summary>
    /// HttpListener on 127.0.0.1 that records each request and answers with what Reply gives for it.
    /// </summary>
    internal sealed class TinyHttpServer : IDisposable
    {
        internal sealed class Request
        {
            public string Method, Url, Authorization, Accept, Body;
        }

        private readonly HttpListener listener = new HttpListener();

        public readonly List<Request> Requests = new List<Request>();

        /// <summary>
        /// This is read on the server thread for every request and may be replaced by the test
        /// thread at any time. The default answers 200 with the JSON literal null.
        /// </summary>
        public Func<Request, Tuple<int, string>> Reply = r => Tuple.Create(200, "null");

        public string BaseUrl { get; private set; }

        public TinyHttpServer()
        {
            // Port 0 makes the OS pick a free port. The probe is stopped at once so that
            // HttpListener can register the same port under BaseUrl.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(() => Serve());
        }

        /// <summary>
        /// Locked because the server thread appends while the test reads. With no request recorded
        /// yet, the index is -1 and the List indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public Request Last { get { lock (Requests) return Requests[Requests.Count - 1]; } }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext blocks until a request arrives. After Dispose closes the listener it
                // throws, and the loop returns.
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }

                var request = new Request
                {
                    Method = ctx.Request.HttpMethod,
                    Url = ctx.Request.RawUrl,
                    Authorization = ctx.Request.Headers["Authorization"],
                    Accept = ctx.Request.Headers["Accept"],
                    Body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd()
                };
                lock (Requests) Requests.Add(request);

                var reply = Reply(request);
                ctx.Response.StatusCode = reply.Item1;
                // A null body from Reply is sent as an empty response. The length is set from the
                // encoded UTF-8 bytes, not from the string length.
                var bytes = Encoding.UTF8.GetBytes(reply.Item2 ?? string.Empty);
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
