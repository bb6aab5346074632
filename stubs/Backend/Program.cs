// Backend replacement (stand-in for the site's server): command line entry.
// dotnet run --project stubs/Backend -- [--port 5080] [--data file]   (port also from env BACKEND_PORT; default 5080)
// Runs until Ctrl+C or the process is ended (it never reads stdin, so it also runs with none).
using System;
using System.Threading;

namespace Backend
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = int.TryParse(Environment.GetEnvironmentVariable("BACKEND_PORT"), out var p) ? p : 5080;
            string data = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--data") data = args[++i];
            }
            using var server = new BackendServer(data, port);
            server.Start();
            Console.WriteLine($"Backend listening on {server.BaseUrl}");
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            done.Wait();
            server.Stop();
            Console.WriteLine("Backend stopped.");
            return 0;
        }
    }
}
