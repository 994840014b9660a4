using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BELLAREN.App.Host;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Starts the program once for the test run, through the builder that Program.Main uses, on a
    /// free port of 127.0.0.1, and waits until GET / answers. A derived fixture (in a test project of
    /// its own, so the process is its own) may set environment variables (BELLAREN_*, …) first, and
    /// may keep what the program writes to the console.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        private readonly IBellarenApp app;
        private readonly Thread thread;
        private Exception failure;
        private readonly ConsoleCopy console;

        public ProgramFixture() : this(null)
        {
        }

        protected ProgramFixture(System.Collections.Generic.IDictionary<string, string> environment, bool keepConsole = false)
        {
            if (environment != null)
                foreach (var pair in environment)
                    Environment.SetEnvironmentVariable(pair.Key, pair.Value);
            if (keepConsole)
                System.Console.SetOut(console = new ConsoleCopy(System.Console.Out));

            Url = FreeUrl();
            Client = new HttpClient { BaseAddress = new Uri(Url), Timeout = TimeSpan.FromSeconds(60) };

            app = IBellarenAppBuilder.CreateDefaultBuilder().SetArgs(new[] { "--urls", Url }).Build();
            thread = new Thread(() =>
            {
                try { app.Run(); }
                catch (Exception e) { failure = e; }
            }) { IsBackground = true };
            thread.Start();

            var deadline = DateTime.UtcNow.AddSeconds(90);
            while (true)
            {
                if (failure != null)
                    throw new InvalidOperationException("The program did not start", failure);
                try
                {
                    if (Client.GetAsync("/").GetAwaiter().GetResult().IsSuccessStatusCode)
                        break;
                }
                catch (HttpRequestException) when (DateTime.UtcNow < deadline)
                {
                }
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException("GET / did not answer");
                Thread.Sleep(200);
            }
        }

        public string Url { get; }

        /// <summary> The address of a free port of 127.0.0.1 </summary>
        public static string FreeUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://127.0.0.1:{port}";
        }

        /// <summary> The program (Program.Main) in a process of its own, from the test output folder, on url </summary>
        public static ProcessStartInfo ProgramProcess(string url)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "BELLAREN.ConsoleWebServiceApp.dll"));
            start.ArgumentList.Add("--urls");
            start.ArgumentList.Add(url);
            return start;
        }

        public HttpClient Client { get; }

        /// <summary> What the program has written to the console so far (null unless the fixture keeps it) </summary>
        public string Console => console?.ToString();

        public virtual void Dispose()
        {
            Client.Dispose();
            (app as IDisposable)?.Dispose();
        }

        /// <summary> Passes what is written to the console on and keeps it </summary>
        private sealed class ConsoleCopy : TextWriter
        {
            private readonly TextWriter inner;
            private readonly StringBuilder text = new StringBuilder();

            public ConsoleCopy(TextWriter inner) => this.inner = inner;

            public override Encoding Encoding => inner.Encoding;

            public override void Write(char value)
            {
                lock (text) text.Append(value);
                inner.Write(value);
            }

            public override void Write(string value)
            {
                lock (text) text.Append(value);
                inner.Write(value);
            }

            public override string ToString()
            {
                lock (text) return text.ToString();
            }
        }
    }

    [CollectionDefinition(Name)]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
        public const string Name = "Program";
    }
}
