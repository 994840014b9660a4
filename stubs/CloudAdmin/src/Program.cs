// Stands in for the cloud admin service (see ConfigurationServer.cs): serves one configuration
// archive on 127.0.0.1 until stopped, so that the program can be pointed at it with CLOUD_ADMIN_URL or -c.
using System;

namespace CloudAdmin
{
    public static class Program
    {
        // CloudAdmin <archive.zip> [port]
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: CloudAdmin <archive.zip> [port]");
                Environment.Exit(2);
            }
            using (var server = new ConfigurationServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
                server.ServeUntilStopped();
        }
    }
}
