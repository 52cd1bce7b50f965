// Stand-in for the game's release-info server, which can't be had here: answers every GET, on any
// path, with the current text of one file. Start: dotnet run --project stubs/ReleaseInfoServer -- FILE [PORT]
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public sealed class ReleaseInfoServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly string file;

    public ReleaseInfoServer(string file, int port)
    {
        this.file = file;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            byte[] body = Encoding.UTF8.GetBytes(File.ReadAllText(file));
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }

    static void Main(string[] args)
    {
        string file = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "release-info.txt");
        int port = args.Length > 1 ? int.Parse(args[1]) : 8765;
        using (new ReleaseInfoServer(file, port))
        {
            Console.WriteLine("Serving " + file + " on http://127.0.0.1:" + port + "/ (Ctrl+C ends)");
            Task.Delay(-1).Wait();
        }
    }
}
