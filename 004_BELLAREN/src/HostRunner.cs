using BELLAREN.App;
using BELLAREN.App.Host;
using BELLAREN.AppCommon.Hosts;
using BELLAREN.AppCommon.Logging;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.AppCommon.Startup;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// The implementation interface for a BELLAREN host.
/// </summary>
internal class HostRunner : IServiceIdentity, ILifecycleHost
{
    private readonly ILogger log;

    /// <summary>
    /// Creates a new instance with the specified host.
    /// </summary>
    /// <param name="setLogger">If logging should be installed as default.</param>
    public HostRunner( bool setLogger = true )
    {
        if (setLogger)
        {
            // Installed before the logger below is fetched, so that logger comes from this
            // factory.
            LogManager.SetLoggerFactory( CachedLoggerFactory.Instance );
        }

        log = LogManager.Get( StringTable.GetString( 20266 ) );
    }


    private Microsoft.Extensions.Hosting.IHost? bellarenHost;

    /// <summary>
    /// Gets the unique service identifier for this application.
    /// </summary>
    public string UniqueServiceId => uniqueServiceId;

    private CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
    /// <summary>
    /// The UTC time in "u" format followed by a dashless GUID.
    /// </summary>
    private readonly string uniqueServiceId = $"{DateTime.UtcNow.ToString( "u" )}{Guid.NewGuid().ToString( "N" )}";


    #region IBellarenHostBuilder

    /// <summary>
    /// Run the host (this will block).
    /// </summary>
    /// <param name="args">The arguments.</param>
    /// <param name="cancellationToken">(Optional) A <see cref="CancellationToken"/> to cancel continued execution.</param>
    /// <returns></returns>
    public async Task RunAsync( string[]? args = null, CancellationToken cancellationToken = default )
    {
        try
        {
            // Linked to the previous source, so cancelling from Reset or from the caller ends the
            // run.
            this.cancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource( this.cancelTokenSource.Token, cancellationToken );

            // Builds the host and starts the modules before the host runs, so a module failure
            // stops startup.
            this.bellarenHost = await this.ConstructAppHost( args );

            await bellarenHost.RunAsync( this.cancelTokenSource.Token );
        }
        catch (Exception ex)
        {
            // Written to the console because logging may not be set up yet; it is rethrown so the
            // caller sees the failure.
            Console.WriteLine( ex );
            throw;
        }
    }

    /// <summary>
    /// Starts the specified arguments asynchronous.
    /// Starts execution in background.
    /// </summary>
    /// <param name="args">The arguments.</param>
    /// <param name="cancellationToken">(Optional) A <see cref="CancellationToken"/> to cancel continued execution.</param>
    /// <returns>
    /// Returns a task that can be awaited.
    /// </returns>
    public async Task StartAsync( string[]? args = null, CancellationToken cancellationToken = default )
    {
        try
        {
            // Same linking as RunAsync, so Reset can cancel a host started this way.
            this.cancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource( this.cancelTokenSource.Token, cancellationToken );

            this.bellarenHost = await this.ConstructAppHost( args );

            // StartAsync returns once the host has started, unlike RunAsync, which waits for
            // shutdown.
            await this.bellarenHost.StartAsync( this.cancelTokenSource.Token );
        }
        catch (Exception ex)
        {
            Console.WriteLine( ex );
            throw;
        }
    }

    /// <summary>
    /// Stops the specified cancellation token.
    /// </summary>
    /// <param name="cancellationToken">(Optional) A <see cref="CancellationToken"/> to cancel continued execution.</param>
    /// <returns>Returns a task that can be awaited.</returns>
    public async Task ShutdownAsync( CancellationToken cancellationToken = default )
    {
        try
        {
            // Stopping before a host was built does nothing.
            if (this.bellarenHost == null)
            {
                return;
            }

            await this.bellarenHost.StopAsync( cancellationToken );
        }
        catch (Exception ex)
        {
            Console.WriteLine( ex );
            throw;
        }
    }

    /// <summary>
    /// Add an <see cref="IStartupModule"/>.
    /// </summary>
    /// <param name="moduleType">The <see cref="IStartupModule"/> type.</param>
    public void RegisterModule( Type moduleType )
    {
        // Modules have to be registered before the host is built, because building reads the
        // module list.
        if (this.bellarenHost != null)
        {
            throw new InvalidOperationException( "Cannot provide additional modules to a host that has already been constructed." );
        }

        if (!typeof( IStartupModule ).IsAssignableFrom( moduleType ))
        {
            throw new InvalidCastException( "The module type does not implement IBellarenApplicationModule" );
        }

        // NOTE: This is very difficult and ugly due to the approach I take (from the GenericHost of having
        //          some DI).    Rather than completely re-thinking this at this point I opted for the below method.
        MethodInfo? method =
            typeof( StartupRootExtensions ).GetMethod( "AddAdditionalModule", BindingFlags.Public | BindingFlags.Static );

        if (method == null)
        {
            throw new InvalidOperationException( "Could not get AddAdditionModule method" );
        }

        // AddAdditionalModule is generic in the module type, so it is closed over the runtime Type
        // through reflection.
        method.MakeGenericMethod( moduleType ).Invoke( null, new object[] { StartupModules.Instance } );
    }

    #endregion


    private async Task<Microsoft.Extensions.Hosting.IHost?> ConstructAppHost( string[]? args )
    {
        IHostBuilder hostBuilder = ConstructBuilder( args );

        var host = await this.ConstructHost( hostBuilder );

        return host;
    }

    private async Task<Microsoft.Extensions.Hosting.IHost?> ConstructHost( IHostBuilder hostBuilder )
    {
        // Build runs the ConfigureServices callback, so modules add their services at this point.
        var host = hostBuilder.Build();

        if (host == null)
        {
            throw new InvalidOperationException( "Failed to create host" );
        }

        // Notify our modules the container is built, and won't change.
        // This also gives them an opportunity to attach to it, or use
        // it for manual resolves
        await InitializeContainerAsync( host );

        // Initialize all our application modules
        await this.InitializeApplicationModulesAsync( host );

        // NOTE: We trigger Log manager again here because modules can replace the logger themselves.
        LoggingManager.RedirectMicrosoftAndSystemLoggingToLogManager();
        // The host is returned only after migrations and every module start have finished.
        return host;
    }

    private IHostBuilder ConstructBuilder( string[]? args )
    {
        // Prep the logging manager for the start by flushing it.
        LoggingManager.PreBuildFlush();

        // Prepare our core services
        BuildManager.EnsureFlushed( StartupModules.Instance );

        // The default builder is created after the flushes above, so it starts from a flushed
        // logging and build state.
        var hostBuilder = Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder( args );

        // Allow modules to configure the builder
        ConfigureHostBuilder( hostBuilder );

        // Added after the module host builder initializers have run, so the services are
        // registered after their builder changes.
        hostBuilder.ConfigureServices( ConfigureServices );

        return hostBuilder;
    }


    /// <summary>
    /// The internal call to the application modules to configure the service collection.
    /// </summary>
    /// <param name="services">The services.</param>
    private void ConfigureServices( IServiceCollection services )
    {
        // Allow the container to self resolve
        services.AddSingleton<IServiceIdentity>( this );

        // Modules that do not implement IServiceCollectionInitializer are skipped.
        StartupModules.Instance.Each( module =>
        {
            // Make sure the module implements it before trying to cast it
            if (module is IServiceCollectionInitializer init)
            {
                // Initialize the service collection
                init.InitializeServiceCollection( services );
            }
        }, StringTable.GetString( 21407 ) );
    }

    /// <summary>
    /// Starts all the <see cref="IStartupModule"/> instances.
    /// </summary>
    private Task InitializeApplicationModulesAsync( Microsoft.Extensions.Hosting.IHost host )
    {
        IContainer container = GetContainer( host );

        // Every module gets the same context, so cancelling the shared token reaches all of them.
        var context = new ModuleContext(container, this.cancelTokenSource.Token);
        log.Trace( "Initializing modules..."  );

        // NOTE: Leave sequential because of strong ordering requirements
        return StartupModules.Instance.EachAsync((module) => module.StartAsync(context), StringTable.GetString( 21295 ));
    }



    /// <summary>
    /// Add to the <see cref="HostBuilder"/> any <see cref="IHostBuilderInitializer"/> that the
    /// <see cref="IStartupModule"/> types implement.
    /// </summary>
    /// <param name="builder">The builder.</param>
    private static void ConfigureHostBuilder( IHostBuilder builder )
    {
        // Modules run in manager order, and later modules can change what earlier ones set.
        StartupModules.Instance.Each((module) =>
        {
            //  If the module is a host initializer, then allow it to initialize the builder now.
            (module as IHostBuilderInitializer)?.InitializeHostBuilder( builder );
        }, StringTable.GetString( 21321 ));
    }


    /// <summary>
    /// Gets an internal reference to our container.
    /// </summary>
    /// <returns>The container.</returns>
    public IContainer? GetContainer()
    {
        // Returns null before a host is built instead of throwing.
        return this.bellarenHost == null ? null : GetContainer( this.bellarenHost );
    }


    private static IContainer GetContainer( Microsoft.Extensions.Hosting.IHost host )
    {
        if (host == null)
        {
            throw new InvalidOperationException( "The host has not been built yet" );
        }

        // The container is reached through IContainerAccess, so some module has to register that
        // service.
        var containerAccess = host.Services.GetService<IContainerAccess>();
        if (containerAccess == null)
        {
            throw new InvalidOperationException( "The services are not configured with a IContainerAccess service." );
        }

        IContainer? container = containerAccess.Container;
        if (container == null)
        {
            throw new InvalidOperationException( "Cannot get container if it's not yet configured" );
        }

        return container;
    }

    /// <summary>
    /// Internal call to all <see cref="IStartupModule"/> Initialize methods.
    /// </summary>
    /// <param name="host">The host.</param>
    private static Task InitializeContainerAsync( Microsoft.Extensions.Hosting.IHost host )
    {
        // Notify all our modules that our container is built.  They may not attach
        // to it, but we send this through for completeness
        return GetContainer( host ).Resolve<MigrationRunner>().RunAsync();
    }

    #region IDisposable Members

    /// <summary>
    /// Stops the application if not stopped, then disposes of resources.
    /// </summary>
    public void Reset()
    {
        // Cancelled before the modules are disposed, so code watching the token sees cancellation
        // before its resources go away.
        this.cancelTokenSource.Cancel( false );
        StartupModules.Instance.Each( m => m.Dispose(), "Dispose" );

        // The generic host is disposed last, after the modules have been disposed.
        this.bellarenHost?.Dispose();
    }
    #endregion
}
