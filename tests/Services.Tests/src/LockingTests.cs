using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Backend.Tests;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Locking;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// Distributed locks and semaphores on Redis, from the program's container.
    /// </summary>
    [Collection(ServicesCollection.Name)]
    public class LockingTests
    {
        private readonly ServicesFixture program;

        public LockingTests(ServicesFixture program)
        {
            this.program = program;
        }

        [Fact]
        public async Task LockHeldByOneHolderIsRefusedToASecondUntilReleased()
        {
            using var scope = program.Container.CreateScope();
            var factory = scope.Resolve<IDistributedLockFactory>();
            var name = "lock-" + Guid.NewGuid();
            var first = await factory.GetLock(name);
            var second = await factory.GetLock(name);

            Assert.True(await first.TryAcquire());
            Assert.True(await first.IsAcquired());
            Assert.False(await second.TryAcquire(TimeSpan.FromMilliseconds(200)));
            Assert.False(await second.IsAcquired());

            await first.Release();
            Assert.False(await first.IsAcquired());
            Assert.True(await second.TryAcquire(TimeSpan.FromSeconds(5)));
            await second.Release();
        }

        [Fact]
        public async Task SemaphoreAdmitsItsCountAndNoMore()
        {
            using var scope = program.Container.CreateScope();
            var factory = scope.Resolve<IDistributedLockFactory>();
            var name = "semaphore-" + Guid.NewGuid();
            var holders = new IDistributedSemaphore[3];
            for (int i = 0; i < holders.Length; i++)
                holders[i] = await factory.GetSemaphore(name);

            Assert.True(await holders[0].TryAcquire(maxCount: 2));
            Assert.True(await holders[1].TryAcquire(maxCount: 2));
            Assert.False(await holders[2].TryAcquire(TimeSpan.FromMilliseconds(200), 2));

            await holders[0].Release();
            Assert.True(await holders[2].TryAcquire(TimeSpan.FromSeconds(5), 2));
            await holders[1].Release();
            await holders[2].Release();
        }

        [Fact]
        public async Task HeldLockRefusesASecondAcquireOfTheSameHolder()
        {
            using var scope = program.Container.CreateScope();
            var holder = await scope.Resolve<IDistributedLockFactory>().GetLock("lock-" + Guid.NewGuid());

            Assert.True(await holder.TryAcquire());
            await Assert.ThrowsAsync<InvalidOperationException>(() => holder.TryAcquire());
            await holder.Release();
        }

        [Fact]
        public async Task UnknownLockGroupIsRefused()
        {
            using var scope = program.Container.CreateScope();
            var factory = scope.Resolve<IDistributedLockFactory>();

            await Assert.ThrowsAsync<InvalidConfigurationException>(() => factory.GetLock("lock", "no-such-group"));
        }
    }

    public class LockGroupStartTests
    {
        /// <summary>
        /// With the REDIS data source renamed and no default data source, lock group C names no
        /// data source: the program's start stops at LockGroupValidator.
        /// </summary>
        [Fact]
        public async Task StartStopsWhenALockGroupHasNoDataSource()
        {
            var start = ProgramFixture.ProgramProcess("http://127.0.0.1:0");
            start.Environment["BELLAREN_container__REDIS__Key"] = "OTHER";
            using var process = Process.Start(start);
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();

            try
            {
                await process.WaitForExitAsync().WaitAsync(TimeSpan.FromSeconds(90));
            }
            finally
            {
                if (!process.HasExited)
                    process.Kill(true);
            }

            Assert.NotEqual(0, process.ExitCode);
            Assert.Contains(nameof(InvalidConfigurationException), await output + await error);
        }
    }
}
