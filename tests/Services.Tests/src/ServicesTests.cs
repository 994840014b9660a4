using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using BELLAREN.AppCommon.ConfigLoader;
using BELLAREN.AppCommon.Maintenance;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Cache;
using BELLAREN.Infrastructure.Crypto;
using BELLAREN.Infrastructure.Utility;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// The cache, password hashing, zip extraction and the job runner, from the program's container.
    /// </summary>
    [Collection(ServicesCollection.Name)]
    public class ServicesTests
    {
        private readonly ServicesFixture program;

        public ServicesTests(ServicesFixture program)
        {
            this.program = program;
        }

        [Fact]
        public async Task CachedValueExpires()
        {
            using var scope = program.Container.CreateScope();
            var cache = scope.Resolve<ICacheServiceFactory>().Create(null, CacheType.LOCAL);

            await cache.Set("key", "value", TimeSpan.FromSeconds(1));
            Assert.Equal("value", await cache.Get<string>("key"));

            await Task.Delay(1500);
            Assert.Null(await cache.Get<string>("key"));
        }

        [Fact]
        public void PasswordVerifiesAndAWrongOneDoesNot()
        {
            using var scope = program.Container.CreateScope();
            var crypto = scope.Resolve<IPasswordCryptoService>();

            var hash = crypto.Compute("secret password");

            Assert.NotEqual("secret password", hash);
            Assert.True(crypto.Verify("secret password", hash));
            Assert.False(crypto.Verify("secret passwore", hash));
        }

        [Fact]
        public void ZipIsExtractedIntoTheTargetFolder()
        {
            var folder = Directory.CreateTempSubdirectory("zip-").FullName;
            try
            {
                var zip = WriteZip(folder, "config/settings.json", "{}");
                // Archives often list a folder as an entry of its own.
                using (var archive = ZipFile.Open(zip, ZipArchiveMode.Update))
                    archive.CreateEntry("config/");
                var target = Path.Combine(folder, "target");
                using var scope = program.Container.CreateScope();

                scope.Resolve<ICompression>().ImprovedExtractToDirectory(zip, target, Overwrite.Always);

                Assert.Equal("{}", File.ReadAllText(Path.Combine(target, "config", "settings.json")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ZipEntryThatClimbsOutOfTheTargetFolderIsRefused()
        {
            var folder = Directory.CreateTempSubdirectory("zip-").FullName;
            try
            {
                var zip = WriteZip(folder, "../outside.txt", "x");
                var target = Path.Combine(folder, "target");
                using var scope = program.Container.CreateScope();

                Assert.Throws<IOException>(() => scope.Resolve<ICompression>().ImprovedExtractToDirectory(zip, target));
                Assert.False(File.Exists(Path.Combine(folder, "outside.txt")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task JobRunnerRunsTheJobAgainAtTheTimeItReturns()
        {
            using var scope = program.Container.CreateScope();
            using var job = new CountingMaintenance(scope.Resolve<IAsyncFactory>().CreateAsyncLock(), scope.Resolve<IClock>());

            await job.Done.Task.WaitAsync(TimeSpan.FromSeconds(10));

            Assert.Equal(3, job.Runs.Count);
            Assert.True(job.Runs[1] >= job.Runs[0].AddMilliseconds(CountingMaintenance.Interval - 15));
            Assert.True(job.Runs[2] >= job.Runs[1].AddMilliseconds(CountingMaintenance.Interval - 15));
        }

        private static string WriteZip(string folder, string entryName, string text)
        {
            var path = Path.Combine(folder, "archive.zip");
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry(entryName).Open()))
                writer.Write(text);
            return path;
        }

        /// <summary>
        /// A maintenance job that asks to run again <see cref="Interval"/> ms later, three times.
        /// </summary>
        private class CountingMaintenance : MaintenanceBase
        {
            public const int Interval = 300;
            private readonly IClock clock;

            public CountingMaintenance(IAsyncLock locker, IClock clock) : base(locker, clock)
            {
                this.clock = clock;
                InitializeMaintenance(TimeSpan.Zero);
            }

            public System.Collections.Generic.List<DateTime> Runs { get; } = new();

            public TaskCompletionSource Done { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

            /// <summary>
            /// The job works 20 ms: the timer may fire up to a millisecond before the clock reaches
            /// the time asked for, and a run that returns within that millisecond finds its own
            /// time still pending and is not scheduled again.
            /// </summary>
            protected override async Task<DateTime?> DoMaintenanceAsync()
            {
                Runs.Add(clock.UtcNow);
                await Task.Delay(20);
                if (Runs.Count < 3)
                    return clock.UtcNow.AddMilliseconds(Interval);
                Done.TrySetResult();
                return DateTime.MaxValue;
            }
        }
    }
}
