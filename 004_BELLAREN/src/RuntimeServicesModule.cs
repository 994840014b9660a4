/*
 * Loads the application services listed in configuration, creates their startup modules and tracks
 * them by service name. InitializeAsync starts at the root configuration key.
 * SetupRuntimeServicesAsync binds the services section, loads each service not yet present through
 * LoadBuiltinsAsync, then recurses into included configurations. Each created module is added to
 * the setup root and run through register, setup and initialize in that order. The per-service
 * module lists and the prefix map are the shared state that IsServiceLoaded and ResolveRoutePath
 * read and that DisposeImpl tears down.
 */
#region Refs
using BELLAREN.Core.Runtimes.Configuration;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Runtimes.StartupConfiguration;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BELLAREN.App.RuntimeServicesApp;

#endregion

internal class RuntimeServicesModule : StartupModuleBase, IRuntimeServicesApp
{
    #region Index
    private readonly object _lock = new object();
    /// <summary>
    /// Keys are service names compared case-insensitively; each value holds the startup modules
    /// created from that service's assembly.
    /// </summary>
    private readonly ConcurrentDictionary<string, IList<IStartupModule>> serviceInstances = new ConcurrentDictionary<string, IList<IStartupModule>>(StringComparer.InvariantCultureIgnoreCase);
    /// <summary>
    /// Maps a service name to the ServiceConfigurationPrefix of the configuration that listed it.
    /// </summary>
    private ConcurrentDictionary<string, string> _serviceConfigPrefixes = new ConcurrentDictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
    /// <summary>
    /// Uses the default comparer, so configuration keys here are case-sensitive, unlike the service
    /// dictionaries.
    /// </summary>
    private readonly HashSet<string> _loadedConfigurationKeys = new HashSet<string>();

    public override string Name => "RuntimeServicesApp";

    public override void Configure(IRegistrationBuilder x)
    {
        x.RegisterInstanceAs<IRuntimeServicesApp>(this);
    }


    public override void DisposeImpl()
    {
        if (serviceInstances is {})
        {
            // Holds the lock while every module is disposed and each list is emptied, before the
            // dictionary itself is cleared.
            lock (_lock)
            {
                foreach (var assemblyServices in serviceInstances.Keys)
                {
                    foreach (var service in serviceInstances[assemblyServices])
                    {

                        service.Dispose();
                    }

                    serviceInstances[assemblyServices].Clear();
                    serviceInstances[assemblyServices] = null;
                }
                serviceInstances.Clear();
            }
        }

        _serviceConfigPrefixes?.Clear();
        _serviceConfigPrefixes = null;
    }

    public bool IsServiceLoaded(string serviceName)
    {
        return serviceInstances.ContainsKey(serviceName);
    }

    public string GetHttpCommandPrefixServiceLoaded(string serviceName)
    {
        if (_serviceConfigPrefixes.TryGetValue(serviceName, out var configurationKey))
        {
            return configurationKey;
        }

        return null;
    }

    public string ResolveRoutePath(string routePath)
    {
        var serviceName = routePath?.Trim('/');
        // Example: "/orders/" trims to "orders"; with a stored prefix "api/orders/" the result is
        // "/api/orders/". A null, empty or unknown name gives "/".
        var prefix = string.IsNullOrEmpty(serviceName) ? null : GetHttpCommandPrefixServiceLoaded(serviceName)?.Trim('/');
        return string.IsNullOrEmpty(prefix) ? "/" : "/" + prefix + "/";
    }

    public override Task InitializeAsync(ISetupRoot setupRoot)
    {
        return SetupRuntimeServicesAsync(setupRoot, RuntimeServicesAppConstants.RUNTIMESERVICES_ROOT_CONFIGURATIONKEY);
    }

	private static readonly ILogger Logger = LogManager.Get("RuntimeServicesApp");

	private async Task SetupRuntimeServicesAsync(ISetupRoot setupRoot, string configurationKey)
    {
        // Skipping processed keys also stops recursion when includes refer back to an earlier key.
        if (!_loadedConfigurationKeys.Contains(configurationKey))
        {
            Logger.Trace("Loading Configuration for Link: '{0}'", configurationKey);
            Stopwatch stopWatch = Stopwatch.StartNew();

            var configuration = BellarenConfigurationBuilder.Build(configurationKey);

            var appServices = new ServicesConfiguration();
            configuration.Bind(RuntimeServicesAppConstants.RUNTIMESERVICES_CONFIGURATION_SECTIONKEY, appServices);

            // The key is marked before services and includes load, so a cyclic include returns at
            // once.
            _loadedConfigurationKeys.Add(configurationKey);

            if (appServices?.ApplicationServices?.Length > 0)
            {
                var applicationsToRegister = appServices.ApplicationServices;

                for (int index = 0; index < applicationsToRegister.Length; index++)
                {
                    var service = applicationsToRegister[index];

                    // A name already present is not loaded again, even when another configuration
                    // key lists it.
                    if (!serviceInstances.ContainsKey(service.ServiceName))
                    {
                        // Awaited one at a time, so services load in their listed order.
                        await LoadBuiltinsAsync(setupRoot, service, appServices.ServiceConfigurationPrefix);
                    }
                }

                applicationsToRegister = null;
            }

            if (appServices?.IncludeServiceConfiguration?.Length > 0)
            {
                var importServicesToRegister = appServices.IncludeServiceConfiguration;

                foreach (var serviceImport in importServicesToRegister)
                {
                    // The include name is appended directly to the root key, with no separator
                    // added.
                    await SetupRuntimeServicesAsync(setupRoot, RuntimeServicesAppConstants.RUNTIMESERVICES_ROOT_CONFIGURATIONKEY + serviceImport);
                }

                importServicesToRegister = null;
            }

            stopWatch.Stop();

            // The measured time covers nested includes, because they are awaited inside this call.
            BellarenCoreApp.Performance.TotalTime($"Services Initialization for { configurationKey }", stopWatch.ElapsedMilliseconds);
        }
    }

    private async Task LoadBuiltinsAsync(ISetupRoot setupRoot, ServicesConfigurationService service, string configurationKey)
    {
        if (!string.IsNullOrWhiteSpace(service?.AssemblyPath))
        {
            // The entry exists before the assembly loads, so the service counts as loaded even if
            // it yields no modules or loading throws.
            serviceInstances[service.ServiceName] = new List<IStartupModule>();

            Logger.Trace("Initializing Service {0}", service.ServiceName);

            // The assembly is loaded by ServiceName; AssemblyPath is only checked for being
            // non-blank.
            var assemblyInstance = Assembly.Load(service.ServiceName);

            var serviceDataResolverType = typeof(StartupModuleBase);

            // Selects every type assignable to StartupModuleBase; Activator.CreateInstance then
            // needs a parameterless constructor for each.
            var serviceTypes = assemblyInstance.GetTypes().Where(serviceDataResolverType.IsAssignableFrom).ToList();

            if (serviceTypes?.Count > 0)
            {
                Logger.Trace("Loading [{0}] startup services for assembly {1}", serviceTypes.Count, service.ServiceName);

                foreach (var serviceType in serviceTypes)
                {
                    var instance = Activator.CreateInstance(serviceType);

                    if (instance is StartupModuleBase startupModule)
                    {
                        Logger.Trace("Loading Service Instance [{0}]", serviceType.Name);

                        setupRoot.AddStartupModule(startupModule);

                        // Each module is fully registered, set up and initialized before the next
                        // type is created.
                        await startupModule.RegisterAsync(setupRoot);
                        await startupModule.SetupAsync(setupRoot);
                        await startupModule.InitializeAsync(setupRoot);

                        serviceInstances[service.ServiceName].Add(startupModule);

                        // Written once per created module with the same value, so a prefix is
                        // stored only when at least one module was created.
                        _serviceConfigPrefixes[service.ServiceName] = configurationKey;
                    }
                }
            }
            else
            {
                Logger.Trace("Not Loading any startup service for assembly {0}", service.ServiceName);
            }

        }
    }

   
    #endregion
}
