/*
 * Reserves a free loopback port by binding a TcpListener to port 0 and releasing it, then starts
 * an HttpListener on that port and answers requests from a background loop. Each request path,
 * without its leading slash, is looked up in Files: a hit returns the bytes and a miss returns
 * 404. Dispose closes the listener, which makes the pending wait throw and ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

/// <summary>Serves the test's own files over http on 127.0.0.1, on a free port.</summary>
sealed class FileServer : IDisposable
{
    readonly HttpListener _listener = new HttpListener();
    public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
    public readonly string Root;

    public FileServer()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Root = "http://127.0.0.1:" + port + "/";
        _listener.Prefixes.Add(Root);
        _listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            byte[] body;
            if (Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out body))
            {
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            context.Response.Close();
        }
    }

    public void Dispose() { _listener.Close(); }
}
