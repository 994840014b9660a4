/*
 * Base for startup modules that gives every lifecycle hook an empty default, so a subclass
 * overrides only the stages it needs. For Register, Setup, Start and Run, the Async method calls
 * the synchronous one and returns a completed task, so overriding either form takes effect through
 * the async call. Name defaults to the runtime class name and Order to null.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using System;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure
{
    public abstract class StartupModuleBase : IStartupModule, IDisposable
    {
        public virtual string Name => GetType().Name;
        public virtual int? Order { get; }

        public virtual Task RegisterAsync(ISetupRoot root)
        {
            Register(root);
            return Task.CompletedTask;
        }

        public virtual void Register(ISetupRoot root)
        {
        }

        public virtual Task SetupAsync(ISetupRoot root)
        {
            Setup(root);
            return Task.CompletedTask;
        }

        public virtual void Setup(ISetupRoot root)
        {
        }

        /// <summary>
        /// Unlike the paired hooks above, this returns a completed task without calling Initialize.
        /// </summary>
        public virtual Task InitializeAsync(ISetupRoot setupRoot)
        {
            return Task.CompletedTask;
        }

        public virtual void Initialize(ISetupRoot setupRoot)
        {
        }

        public virtual void Configure(IRegistrationBuilder builder)
        {
        }

        public virtual Task StartAsync(IStartupContext context)
        {
            Start(context);
            return Task.CompletedTask;
        }

        public virtual void Start(IStartupContext context)
        {
        }

        public virtual Task RunAsync(IStartupContext context)
        {
            Run(context);
            return Task.CompletedTask;
        }

        public virtual void Run(IStartupContext context)
        {
        }

        /// <summary>
        /// Returns a completed task without calling Stop.
        /// </summary>
        public virtual Task StopAsync()
        {
            return Task.CompletedTask;
        }

        public virtual void Stop()
        {
        }

        public virtual void DisposeImpl()
        { }

        /// <summary>
        /// Dispose is not virtual, so subclasses release their resources by overriding DisposeImpl.
        /// </summary>
        public void Dispose() => DisposeImpl();
    }
}
