using System;
using BELLAREN.AppCommon.Hosts;
using BELLAREN.Infrastructure.Configuration;

namespace BELLAREN.App.Host
{
    internal class BellarenAppBuilder : IBellarenAppBuilder
    {
        private string[] args = Array.Empty<string>();

        public IBellarenAppBuilder SetArgs(string[] args)
        {
            this.args = args ?? Array.Empty<string>();
            ConfigFileHelper.CommandLineArgs = new CommandLineArgs(this.args);
            return this;
        }

        public IBellarenApp Build()
        {
            // The host is created here, so its startup timer starts at Build.
            return new BellarenApp(new BellarenHost(), this.args);
        }
    }

    /// <summary>
    /// Runs a <see cref="BellarenHost"/> with the arguments given to the builder; disposing it
    /// stops the run.
    /// </summary>
    internal class BellarenApp : IBellarenApp, IDisposable
    {
        private readonly BellarenHost host;
        private readonly string[] args;

        internal BellarenApp(BellarenHost host, string[] args)
        {
            this.host = host;
            this.args = args;
        }

        public void Run()
        {
            this.host.RunAsync(this.args).GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            this.host.Dispose();
        }
    }
}
