using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Backend.Tests;
using BELLAREN.AppCommon.Startup;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// A role of the tests: added to the program's startup modules before the start, as the runtime
    /// services module adds a configured role, it keeps the container its Run receives.
    /// </summary>
    public class ServicesRole : StartupModuleBase
    {
        internal static readonly TaskCompletionSource<IContainer> Started = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public override void Run(IStartupContext context)
        {
            Started.TrySetResult(context.Container);
        }
    }

    /// <summary>
    /// Starts the program with <see cref="ServicesRole"/>; the REDIS data source comes from the
    /// shipped configuration or from BELLAREN_container__REDIS__DataSourceConfiguration
    /// (.ci/redis.sh).
    /// </summary>
    public class ServicesFixture : ProgramFixture
    {
        public ServicesFixture() : base(AddRole())
        {
            if (!ServicesRole.Started.Task.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The role did not run");
        }

        private static IDictionary<string, string> AddRole()
        {
            StartupModules.Instance.AddStartupModule(new ServicesRole());
            return null;
        }

        public IContainer Container => ServicesRole.Started.Task.Result;
    }

    [CollectionDefinition(Name)]
    public class ServicesCollection : ICollectionFixture<ServicesFixture>
    {
        public const string Name = "Services";
    }
}
