using BELLAREN.App;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace BELLAREN.AppCommon.Hosts
{
    /// <summary>
    /// Implements the standard BELLAREN <see cref="IBellarenHost"/>.
    /// </summary>
    public class BellarenHost : IBellarenHost, IDisposable
    {
        /// <summary>
        /// Static, so every BellarenHost shares it, and each new instance restarts it.
        /// </summary>
        internal static Stopwatch? StartupTimer { get; private set; }

        /// <summary>
        /// Tracking BELLAREN host build performance to identify bottlenecks.
        /// </summary>
        internal static readonly ConcurrentDictionary<string, long> metrics = new();

        private readonly ILifecycleHost bellarenHostImpl;

        /// <summary>
        /// Creates a new <see cref="BellarenHost"/> instance.
        /// </summary>
        public BellarenHost() : this( new HostRunner() )
        {
        }

        /// <summary>
        /// Creates a new <see cref="BellarenHost"/> instance.
        /// </summary>
        /// <param name="bellarenHostImpl">The implementation instance.</param>
        internal BellarenHost( ILifecycleHost bellarenHostImpl )
        {
            this.bellarenHostImpl = bellarenHostImpl;
            // Timing starts at construction, so it covers module registration as well as the host
            // build.
            StartupTimer = Stopwatch.StartNew();
        }

        /// <summary>
        /// Adds time to the running total for a key; the first call for a key starts from zero.
        /// </summary>
        internal static void AccumulateMetric( string key, long time)
        {
            long ticks = 0;
            // The read and the write are two separate steps, so two threads adding to the same key
            // at once can lose one of the additions.
            if(metrics.TryGetValue(key, out var prevTicks))
            {
                ticks = prevTicks;
            }

            ticks += time;
            metrics[key] = ticks;
        }


        #region IBellarenHost Members
        /// <summary>
        /// Get the application service container.
        /// </summary>
        /// <returns>An IContainer interface.</returns>
        public IContainer Container => this.bellarenHostImpl.GetContainer();


        /// <summary>
        /// Add a <see cref="IStartupModule"/>.
        /// </summary>
        /// <typeparam name="TModule">The <see cref="IStartupModule"/> type.</typeparam>
        public void AddModule<TModule>() where TModule : IStartupModule =>
            this.bellarenHostImpl.RegisterModule( typeof( TModule ) );


        /// <summary>
        /// Add a <see cref="IStartupModule"/>.
        /// </summary>
        /// <param name="moduleType">The <see cref="IStartupModule"/> type.</param>
        public void AddModule( Type moduleType ) =>
            this.bellarenHostImpl.RegisterModule( moduleType );

        /// <summary>
        /// Run the host (this will block). This method will not return until the process is stopped.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="cancellationToken">(Optional) A <see cref="CancellationToken"/> to cancel continued execution
        ///  (not forceful, but graceful).</param>
        /// <returns>Returns a task that can be awaited.</returns>
        public Task RunAsync( string[]? args = null, CancellationToken cancellationToken = default ) =>
            this.bellarenHostImpl.RunAsync( args, cancellationToken );


        /// <summary>
        /// Starts the application, but doesn't block.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="cancellationToken">(Optional) A <see cref="CancellationToken"/> to cancel continued execution
        ///  (not forceful, but graceful).</param>
        /// <returns>Returns a task that can be awaited.</returns>
        public Task StartAsync( string[]? args = null, CancellationToken cancellationToken = default )
        {
            // The runner builds the host and starts it without blocking.
            return this.bellarenHostImpl.StartAsync( args, cancellationToken );
        }

        /// <summary>
        /// Stops the application.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to cancel continued execution. </param>
        /// <returns>Return a task that can be awaited.</returns>
        public Task StopAsync( CancellationToken cancellationToken = default ) =>
            this.bellarenHostImpl.ShutdownAsync( cancellationToken );
        #endregion


        #region IDisposable Members
        /// <summary>
        /// Disposes this Bellaren host.
        /// </summary>
        public void Dispose()
        {
            // Reset cancels the token, disposes every module and then the generic host.
            this.bellarenHostImpl.Reset();
            StartupTimer?.Stop();
        }

        #endregion
    }
}
