// Stand-in for the game server: command line start (`--port <port> [--data DIR]`).
namespace GameServer;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 0;
        string data = Path.Combine(Environment.CurrentDirectory, "ServerData");
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[++i]);
            else if (args[i] == "--data") data = Path.GetFullPath(args[++i]);
        }
        var server = new Server();
        server.Start(port, data);
        Console.WriteLine("GameServer listening on " + server.BaseUrl + " (data " + data + ")");
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        stop.Wait();
        server.Stop();
        return 0;
    }
}
