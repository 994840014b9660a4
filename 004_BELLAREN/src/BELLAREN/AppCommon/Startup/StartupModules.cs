/*
 * Exposes one process-wide startup module runner with a full lifecycle. Setup, Run and Dispose
 * hand the runner to StartupModuleRunnerStages.Initialize, RunAllStages and Uninitialize. Modules
 * can also be added directly through AddStartupModule. Each and EachAsync forward to the runner's
 * ordered iteration over the registered modules.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Logging;

namespace BELLAREN.AppCommon.Startup
{
    public class StartupModules : ISetupRoot, IStartupModules, IDisposable
    {
        private static StartupModules instance;

        /// <summary>
        /// Created by the private constructor and shared by every member below.
        /// </summary>
        private StartupModuleRunner moduleController;
        public string Name => "StartupModules";
        public string ConfigPath => BellarenJson.AppSettingsFullName;
        private StartupModules()
        {
            this.moduleController = new StartupModuleRunner(this);
        }


        public void Setup()
        {
            if (this.moduleController != null)
            {
                StartupModuleRunnerStages.Initialize(this.moduleController);
            }
        }

        public void Run()
        {
            if (this.moduleController != null)
            {
                StartupModuleRunnerStages.RunAllStages(this.moduleController);
            }
        }

        public void AddStartupModule(IStartupModule module)
        {
            this.moduleController?.AddStartupModule(module);
        }

        public void Each(Action<IStartupModule> action, string actionname)
        {
            this.moduleController?.EachModule(action, actionname);
        }
        
        public Task EachAsync(Func<IStartupModule, Task> action, string actionname)
        {
            return this.moduleController.EachModuleAsync(action, actionname);
        }

        /// <summary>
        /// Dispose does not clear the singleton field, so Instance keeps returning this same object
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            if (this.moduleController != null)
            {
                StartupModuleRunnerStages.Uninitialize(this.moduleController);
            }
        }

        static object syncRoot = new object();

        public static StartupModules Instance
        {
            get
            {
                // Creation happens inside the lock, so racing first readers of Instance get one
                // shared object.
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new StartupModules();
                    }

                    return instance;
                }
            }
        }
    }
}
