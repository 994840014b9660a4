/*
 * Collects startup modules into a StartupModuleRunner and drives them through one process-wide
 * instance. Setup must come before Run. Setup has a ModuleLoader enumerate every IStartupModule it
 * finds and feeds each one into the runner. Run then hands the runner to StartupModuleRunnerStages
 * to execute its stages. Each and EachAsync pass straight through to the runner's ordered
 * iteration.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Logging;

namespace BELLAREN.AppCommon.Startup
{
    public class SetupModules : ISetupRoot, IStartupModules
    {
        private static SetupModules instance;
        private StartupModuleRunner moduleController;
        public string Name => "SetupModules";
        public string ConfigPath => BellarenJson.AppSettingsFullName;

        private SetupModules()
        {
            this.moduleController = new StartupModuleRunner(this);
        }

        internal void RegisterModules()
        {
            // Each module the loader yields goes through AddStartupModule, so the runner drops any
            // duplicate with the same assembly and name.
            ModuleLoader cache = new ModuleLoader(StringTable.GetString(18019));
            cache.ForEachModule<IStartupModule>(AddStartupModule);
        }

        

        public void Setup()
        {
            RegisterModules();                    
        }

        public void Run()
        {           
            StartupModuleRunnerStages.RunAllStages(this.moduleController);
        }

        public void AddStartupModule(IStartupModule module)
        {
            this.moduleController.AddStartupModule(module);
        }

        public void Each(Action<IStartupModule> action, string actionName)
        {            
            this.moduleController.EachModule(action, actionName);
        }

        public Task EachAsync(
            Func<IStartupModule, Task> action,
            string actionName)
        {
            return this.moduleController.EachModuleAsync(action, actionName);
        }

        static object syncRoot = new object();

        public static SetupModules Instance
        {
            get
            {
                // The null check and the creation happen under one lock, so concurrent first
                // callers still share a single instance.
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new SetupModules();
                    }

                    return instance;

                }
            }
        }

        
    }
    
}
