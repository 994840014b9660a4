/*
 * Plugs Autofac into the .NET generic host so that startup modules can add registrations before
 * the container is built. InitializeHostBuilder installs an AutofacServiceProviderFactory whose
 * callback receives the ContainerBuilder. The callback registers the container adapter and the
 * per-scope ContainerScope, then gives each startup module the wrapping IRegistrationBuilder.
 * After that, it hands the raw ContainerBuilder to any module that wants direct Autofac access. A
 * second host callback then calls ConfigureContainer on each module implementing
 * IServiceCollectionInitialized and passes it the host builder.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using BELLAREN.App.Host;
using BELLAREN.AppCommon.Startup;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.IocAutofac;
using BELLAREN.Infrastructure.Logging;
using Microsoft.Extensions.Hosting;

namespace BELLAREN.Infrastructure.IocAutofac
{
    public class AutofacIocModule : StartupModuleBase, IHostBuilderInitializer, IServiceCollectionInitialized, IIocModule
    {
        private static ILogger _logger = LogManager.Get(nameof(AutofacIocModule));

        public override string Name => nameof(AutofacIocModule);

        public void ConfigureContainer(object context)
        { 
            _logger.Trace("ConfigureContainer, context=");
        }

        public void InitializeHostBuilder(IHostBuilder builder)
        {
            _logger.Trace("InitializeHostBuilder, builder=");

            builder.UseServiceProviderFactory(new Autofac.Extensions.DependencyInjection.AutofacServiceProviderFactory(ctx => {
                if (ctx == null)
                {
                    ctx = new ContainerBuilder();
                }

                _logger.Trace("start");

                var registrationBuilder = new ContainerRegistrationBuilder(ctx);

                // 先 Configure 各模块，实现类挂载，然后构建 Container!!!

                _logger.Trace("AutofacIocRegistrationBuilder, builder=");

                // 自己注册自己挺有意思的
                registrationBuilder.Register<AutofacServiceContainer>().As<IContainerAccess>().Singleton();
                // Scoped gives each lifetime scope its own ContainerScope;
                // FactoryRegistrationBuilder resolves IContainerScope to hand factories the scope
                // resolving them.
                registrationBuilder.Register<ContainerScope>().As<IContainerScope>().Scoped();

                // 同样 由程序集直接进行注册，错误挬截，自检有利于优化
                _logger.Trace("Autofac Module: IStartupModule.Configure called!");
                StartupModules.Instance.Each(o => o.Configure(registrationBuilder), "Autofac Module Loading  IStartupModule.Configure Failure");

                // Runs after every module's Configure, so raw Autofac registrations made here come
                // later and can override those made through the wrapper.
                StartupModules.Instance.Each(app =>
                {
                    if (app is IBellarenAutofacContainerBuilderStartupModule a)
                        a.ConfigureAutofac(ctx);
                }, "Autofac Module Loading Failure");
            }));

            builder.ConfigureContainer<object>(ctx =>
            {
                StartupModules.Instance.Each(app =>
                {
                    // This module implements the interface too, so its own ConfigureContainer runs
                    // here and only writes a trace line.
                    if (app is IServiceCollectionInitialized a)
                        a.ConfigureContainer(builder);
                }, "Autofac Module: IServiceCollectionInitialized.ConfigureContainer Failure");
            });
        }

        public void AfterInitializeServiceCollection(IServiceCollectionContext context)
        {
        }
    }
}
