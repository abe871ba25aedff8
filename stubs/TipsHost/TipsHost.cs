// Stand-in for the tips host (the product's web site, which can't be reached here): a small web
// server on 127.0.0.1 only, used as the app's HTTP proxy; it serves the files of one folder by the
// path of the URL asked for (http://www.nortabex.com/tips/tips.json -> <folder>/tips/tips.json).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace StandIn
{
    public sealed class TipsHost : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly string folder;

        public TipsHost(string folder)
        {
            this.folder = folder;
            listener.Start();
            Task.Run(Serve);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>Points the app's HTTP (HttpClient's default proxy) at this host.</summary>
        public void UseAsProxy()
        {
            System.Net.Http.HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Port);
        }

        async Task Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                _ = Task.Run(() => Answer(client));
            }
        }

        void Answer(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string target = reader.ReadLine()?.Split(' ')[1] ?? "/";
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }
                // The method and host are ignored and any request is served from the folder by
                // path, unlike a real proxy, which forwards it to the named host.
                string path = Uri.TryCreate(target, UriKind.Absolute, out var uri) ? uri.AbsolutePath : target;
                string file = Path.Combine(folder, Uri.UnescapeDataString(path).TrimStart('/'));
                if (Directory.Exists(file))
                    file = Path.Combine(file, "index.html");
                bool found = File.Exists(file);
                byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("not found");
                string type = file.EndsWith(".json") ? "application/json" : "text/html";
                string head = $"HTTP/1.1 {(found ? "200 OK" : "404 Not Found")}\r\nContent-Type: {type}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(body);
            }
        }

        public void Dispose() => listener.Stop();
    }
}
