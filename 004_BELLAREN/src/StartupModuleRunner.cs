/*
 * Holds the startup modules of one setup root and runs them through three stages in turn:
 * Register, then Setup, then Initialize. Modules are keyed by assembly and name, so each is kept
 * once. A module added while a stage is under way is taken at once through the stages already
 * started, so late arrivals catch up. Every pass visits modules with a non-negative Order in
 * ascending order, then those without an Order, then those with a negative Order in descending
 * order. After each visit, every registered interceptor gets a chance to react.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.AppCommon.Startup;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Logging;

class StartupModuleRunner : IDisposable
{
    private static object locker = new object();
    private static ILogger logger = LogManager.Get("StartupModuleController");
    private Dictionary<string, IStartupModule> modules = new Dictionary<string, IStartupModule>();
    private ISetupRoot setupRoot;
    /// <summary>
    /// Name of the stage RunAllStages is in. CallModule reads it to decide which stages a newly
    /// added module must replay.
    /// </summary>
    private string currentActionName;
    internal StartupModuleRunner(ISetupRoot setupRoot)
    {
        this.setupRoot = setupRoot;
        modules = new Dictionary<string, IStartupModule>();
    }

    internal void RegisterModules()
    {
        ModuleLoader cache = new ModuleLoader(StringTable.GetString(31695));
        cache.RegisterType(typeof(ServiceStartupModule));
        cache.RegisterType(typeof(DiagnosticsModule));
        cache.ForEachModule<IStartupModule>(AddStartupModule);
    }

    public void Initialize()
    {
        RegisterModules();
    }

    public void RunAllStages()
    {
        logger.Trace("StartupModuleController.Run()");

        SetupTier.SetupComplete(SetupModulesInstance.GetInstance());
        // The stage marker is set before the pass, so modules added during the pass are brought up
        // to this stage by CallModule.
        this.currentActionName = StringTable.GetString(18707);
        logger.Trace("Calling module Register");
        EachModule(m =>
        {
            // Wait blocks until the module finishes. A failure surfaces as an AggregateException,
            // which ends the pass, skips later modules and leaves the stage marker set.
            m.RegisterAsync(this.setupRoot).Wait();
        }, "Register");

        this.currentActionName = StringTable.GetString(18692);
        logger.Trace("Calling module Setup");
        EachModule(m =>
        {
            m.SetupAsync(this.setupRoot).Wait();
        }, "Setup");

        this.currentActionName = StringTable.GetString(18750);
        logger.Trace("Calling module Initialize");
        EachModule(m =>
        {
            m.InitializeAsync(this.setupRoot).Wait();

        }, "Initialize");

        this.currentActionName = string.Empty;
    }
    public void AddStartupModule(IStartupModule module)
    {
        // register only unique types (same assembly + same module)
        if (!HasStartupModule(module))
        {
            // The module is stored first so that later passes include it. The pass already running
            // works from its own snapshot and will not reach it, which is why CallModule runs it
            // now.
            RegisterStartupModule(module);
            CallModule(module);
        }
    }

    private void RegisterStartupModule(IStartupModule module)
    {
        logger.Trace("{0}, Add Startup Module {1} {2}", this.setupRoot.Name, module.Name, module.Order);

        this.modules[GetModuleKey(module)] = module;
    }

    private bool HasStartupModule(IStartupModule module)
    {
        return this.modules.ContainsKey(GetModuleKey(module));
    }

    private string GetModuleKey(IStartupModule module)
    {
        // Example: a module named Diag from an assembly whose full name is mods gives the key
        // MODS:DIAG, so names that differ only in case count as the same module.
        return module.GetType().Assembly.FullName.ToUpper() + ":" + module.Name.ToUpper();
    }

    private void CallModule(IStartupModule module)
    {
        // Stages are replayed cumulatively: during Register only Register runs, during Setup both
        // Register and Setup run, and during Initialize all three run. This matches what the
        // modules already in the set have been through.
        if (this.currentActionName == StringTable.GetString(18707))
        {
            module.RegisterAsync(this.setupRoot).Wait();
            return;
        }
        

        if (this.currentActionName == StringTable.GetString(18692))
        {   
            module.RegisterAsync(this.setupRoot).Wait();
            module.SetupAsync(this.setupRoot).Wait();
            return;
        }

        if (this.currentActionName == StringTable.GetString(18750))
        {
            module.RegisterAsync(this.setupRoot).Wait();
            module.SetupAsync(this.setupRoot).Wait();
            module.InitializeAsync(this.setupRoot).Wait();
        }
    }


    public void EachModule(Action<IStartupModule> action, string actionName)
    {
        logger.Trace("Start each iterator {0}", actionName);

        var s = System.Diagnostics.Stopwatch.StartNew();
        // Working from a snapshot means modules added to the dictionary while actions run do not
        // break the enumeration.
        var ims = this.modules.Values.ToArray();

        // negModules holds modules with an Order of zero or more, which run first in ascending
        // order. maxModules holds negative orders, which run last from -1 downwards. Example:
        // orders 2, 0, none, -1 and -5 run as 0, 2, none, -1, -5.
        var negModules = ims
                    .Where(m => m.Order >= 0)
                    .OrderBy(m => m.Order).ToArray();

        var maxModules = ims
                    .Where(m => m.Order < 0)
                    .OrderByDescending(m => m.Order).ToArray();

        var normalModules = ims
             .Where(m => m.Order == null)
             .ToArray();

        foreach (var module in negModules)
        {
            logger.Trace(StringTable.GetString(18754), actionName, module.Order.Value, module.Name);

            action(module);

            // Interceptors hear about each module right after its action and before the next
            // module starts.
            RunAfterActions(module, actionName);               
        }

        foreach (var module in normalModules)
        {
            logger.Trace(StringTable.GetString(20546), actionName, module.Name);

            action(module);

            RunAfterActions(module, actionName);
        }

        foreach (var module in maxModules)
        {
            logger.Trace(StringTable.GetString(20630), actionName, module.Order.Value, module.Name);

            action(module);

            RunAfterActions(module, actionName);
        }
        s.Stop();

        logger.Trace("Stop each iterator {0} elapsedMilliseconds {1}", actionName, s.ElapsedMilliseconds);

         
        StartupMetrics.AddCounter(actionName, s.ElapsedMilliseconds);
    }

    public void RunAfterActions(IStartupModule module, string actionName)
    {
        // Every registered interceptor is called, including the module just handled if it is an
        // interceptor itself. A fresh snapshot also covers modules added during the action.
        foreach (var m in this.modules.Values.ToArray())
        {
            if (m is IStartupModuleInterceptor Interceptor)
            {
                Interceptor.AfterAction(module, actionName);
            }
        }
    }

    /// <summary>
    /// Uses the same ordering as EachModule, but each action is awaited in turn and no interceptors
    /// run after each module.
    /// </summary>
    public async Task EachModuleAsync(Func<IStartupModule, Task> action, string actionName)
    {
        logger.Trace(StringTable.GetString(24082), actionName);
        var s = System.Diagnostics.Stopwatch.StartNew();
        var ims = this.modules.Values.ToArray();

        var negModules = ims
                    .Where(m => m.Order >= 0)
                    .OrderBy(m => m.Order).ToArray();

        var maxModules = ims
                    .Where(m => m.Order < 0)
                    .OrderByDescending(m => m.Order).ToArray();

        var normalModules = ims
             .Where(m => m.Order == null)
             .ToArray();

        foreach (var module in negModules)
        {
            logger.Trace(StringTable.GetString(24096), actionName, module.Order.Value, module.Name);

            await action(module);
        }

        foreach (var module in normalModules)
        {
            logger.Trace(StringTable.GetString(24222), actionName, module.Name);

            await action(module);
        }

        foreach (var module in maxModules)
        {
            logger.Trace(StringTable.GetString(24314), actionName, module.Order.Value, module.Name);

            await action(module);
        }
        s.Stop();
        logger.Trace(StringTable.GetString(23856), actionName, s.ElapsedMilliseconds);

        StartupMetrics.AddCounter(actionName + StringTable.GetString(23919), s.ElapsedMilliseconds);
    }

    public void Dispose()
    {
        if (this.modules != null)
        {
            // Every registered module is disposed. Afterwards modules is null, so later calls that
            // reach the dictionary throw NullReferenceException.
            foreach (var module in this.modules)
            {
                module.Value.Dispose();
            }
        }

        this.modules = null;
        locker = null;
        this.setupRoot = null;
    }
}
