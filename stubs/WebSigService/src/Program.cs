// Stands in for the WebSig signature service (see Service.cs): serves its functions on 127.0.0.1 until
// stopped, so that 003's WebSigClient can be pointed at it.
using System;
using System.Threading;

namespace WebSigService
{
    public static class Program
    {
        // WebSigService [port]
        public static void Main(string[] args)
        {
            using (var service = new Service(args.Length > 0 ? int.Parse(args[0]) : 0))
            {
                Console.WriteLine(service.BaseAddress);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
                stop.Wait();
            }
        }
    }
}
