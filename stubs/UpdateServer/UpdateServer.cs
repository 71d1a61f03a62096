// Stands in for the game's update server: serves a folder of level files. updates.php answers one
// line name|content-hash per file; get_updates.php?files[]=a&files[]=b answers a zip of those files.
// Requests may come in proxy form (absolute URI), so http_proxy=http://127.0.0.1:PORT points the
// game's URLs here. Run: dotnet run --project stubs/UpdateServer -- FOLDER PORT
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public class UpdateServer : IDisposable
{
    readonly string folder;
    readonly TcpListener listener;
    readonly TextWriter log;

    public int Port { get; }

    /// <summary>Starts serving on 127.0.0.1 (port 0: a free one, see Port).</summary>
    public UpdateServer(string folder, int port = 0, TextWriter log = null)
    {
        this.folder = folder;
        this.log = log;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Task.Run(Serve);
    }

    public static void Main(string[] args)
    {
        using (var server = new UpdateServer(args[0], int.Parse(args[1]), Console.Out))
        {
            Console.WriteLine("Update server: " + Path.GetFullPath(args[0]) + " on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public void Dispose() { listener.Stop(); }

    async Task Serve()
    {
        while (true)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; } // stopped
            _ = Task.Run(() => Answer(client));
        }
    }

    void Answer(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { } // headers
            if (log != null) log.WriteLine(string.Join(" ", request));
            // The proxy form carries the absolute URI, the origin form only the path.
            Uri uri = new Uri(new Uri("http://localhost/"), request.Length > 1 ? request[1] : "/");
            string status = "200 OK";
            byte[] body;
            if (uri.AbsolutePath.EndsWith("/updates.php"))
                body = Encoding.UTF8.GetBytes(List());
            else if (uri.AbsolutePath.EndsWith("/get_updates.php"))
                body = Zip(Uri.UnescapeDataString(uri.Query.TrimStart('?')).Split('&')
                    .Where(p => p.StartsWith("files[]=")).Select(p => p.Substring(8)).ToArray());
            else
            {
                status = "404 Not Found";
                body = Encoding.ASCII.GetBytes("Not found");
            }
            stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
            stream.Write(body);
        }
    }

    string List()
    {
        return string.Join("\n", Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal)
            .Select(f => Path.GetFileName(f) + "|" + Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(f)))));
    }

    /// <summary>A zip of the named files of the folder (names outside it are not served).</summary>
    protected virtual byte[] Zip(string[] files)
    {
        MemoryStream zip = new MemoryStream();
        using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            foreach (string name in files.Select(Path.GetFileName).Where(n => File.Exists(Path.Combine(folder, n))))
                using (Stream entry = archive.CreateEntry(name).Open())
                    entry.Write(File.ReadAllBytes(Path.Combine(folder, name)));
        return zip.ToArray();
    }
}
