using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// An HTTP server on 127.0.0.1 that answers every request with the same body and a cookie, until disposed;
/// it keeps the body of the last request.
/// </summary>
sealed class LocalServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();

    public readonly string Url;

    public string Received;

    public LocalServer(byte[] body)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        this.Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        this.listener.Prefixes.Add(this.Url);
        this.listener.Start();
        new Thread(delegate()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = this.listener.GetContext();
                    this.Received = new StreamReader(context.Request.InputStream).ReadToEnd();
                    context.Response.SetCookie(new Cookie("session", "42"));
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        this.listener.Close();
    }
}
