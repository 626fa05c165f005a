// Stand-in for the store's web and asset servers: serves stubs/server/<host>/<path> to the program's
// HttpClient downloads through a proxy on this machine (the Player points HttpClient.DefaultProxy here).
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class HttpClientProxy
{
    static string webRoot;
    static TcpListener listener;

    public static void Start(string root)
    {
        webRoot = root;
        if (listener == null)
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            }) { IsBackground = true }.Start();
        }
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
    }

    /// <summary>
    /// The file standing for an http(s) URL: web root / host / decoded path, query dropped.
    /// </summary>
    public static string FileOf(string url)
    {
        Uri uri;
        if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) return null;
        return Path.Combine(webRoot, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string request = reader.ReadLine() ?? "";
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            // Only the request line is used: the method and headers are ignored, and the path,
            // with any query dropped, picks the file, so every request for the same path gets the
            // same bytes.
            string[] parts = request.Split(' ');
            string file = parts.Length > 1 ? FileOf(parts[1]) : null;
            byte[] body = file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
            string head = (body != null ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + (body ?? new byte[0]).Length + "\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            if (body != null) stream.Write(body);
        }
    }
}
