// Stands in for the trusted-list publisher (see Publisher.cs): serves a folder of lists on 127.0.0.1
// until stopped, so that the program can be pointed at it with DSS_LOTL_URL.
using System;

namespace TrustedListPublisher
{
    public static class Program
    {
        // TrustedListPublisher <folder> [port]
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: TrustedListPublisher <folder> [port]");
                Environment.Exit(2);
            }
            using (var publisher = new Publisher(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
                publisher.ServeUntilStopped();
        }
    }
}
