// Stand-in for the house-ad web server (not the real one). It answers /api?buildId=... with the
// folder's housead.json and any other path with the file of that path in the folder. Pointed at
// by http_proxy, it takes the game's requests for the fixed house-ad address.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class HouseAdServer : IDisposable
{
    readonly TcpListener listener;
    readonly string folder;
    public int Port { get; }
    public int Requests;

    public HouseAdServer(string folder, int port = 0)
    {
        this.folder = folder;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public static void Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: HouseAdServer FOLDER [PORT]");
            return;
        }
        var server = new HouseAdServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 8080);
        Console.WriteLine("serving " + Path.GetFullPath(args[0]) + " on http://127.0.0.1:" + server.Port + "/ (point http_proxy at it)");
        Thread.Sleep(Timeout.Infinite);
    }

    void Serve()
    {
        while (true)
        {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); }
            catch (SocketException) { return; }
            catch (ObjectDisposedException) { return; }
            using (client)
            using (var stream = client.GetStream())
            {
                try { Answer(stream); } catch (IOException) { }
            }
        }
    }

    void Answer(NetworkStream stream)
    {
        var reader = new StreamReader(stream, Encoding.ASCII);
        string requestLine = reader.ReadLine() ?? "";
        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
        Interlocked.Increment(ref Requests);
        string[] parts = requestLine.Split(' ');
        string target = parts.Length > 1 ? parts[1] : "/";
        string path = Uri.TryCreate(target, UriKind.Absolute, out Uri uri) ? uri.AbsolutePath : target.Split('?')[0];
        string file = path == "/api" ? Path.Combine(folder, "housead.json") : Path.Combine(folder, path.TrimStart('/'));
        bool found = parts[0] == "GET" && !path.Contains("..") && File.Exists(file);
        byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("not found");
        string type = file.EndsWith(".png") ? "image/png" : file.EndsWith(".json") ? "application/json" : "text/plain";
        string header = "HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\nContent-Type: " + type
            + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
        stream.Write(Encoding.ASCII.GetBytes(header));
        stream.Write(body);
    }

    public void Dispose()
    {
        listener.Stop();
    }
}
