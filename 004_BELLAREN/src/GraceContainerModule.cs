/*
 * Plugs Grace into host startup unless another IIocModule appears in the startup module list. When
 * Grace is used, the host gets GraceServiceProviderFactory, and every
 * IServiceCollectionInitialized module receives the built container. On receiving the container,
 * this module wraps it in GraceContainerAdapter. It then exports itself as IContainerAccess and
 * GraceContainerScope as IContainerScope, and afterwards runs every startup module's Configure
 * against the same registration block.
 */
using Grace.DependencyInjection;
using Grace.DependencyInjection.Extensions;
using BELLAREN.App.Host;
using BELLAREN.AppCommon.Startup;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using setti = BELLAREN.AppCommon.Resources.Settings;

/// <summary>
/// Публичный модуль регистрации интерфейсов для работы с Grace
/// </summary>
internal class GraceContainerModule : StartupModuleBase, IHostBuilderInitializer
         , IServiceCollectionInitialized, IContainerAccess, IIocModule
{
    static ILogger _logger = LogManager.Get(setti.GraceIocModule);

    private GraceContainerAdapter _ioc;

    #region Implement of IoCModuleBase

    public override string Name => setti.GraceIocModule;

    public IContainer Container
    {
        // Stays null until ConfigureContainer receives a DependencyInjectionContainer, so it
        // remains null when another module builds the container.
        get { return _ioc; }
    }

    public void ConfigureContainer(object input)
    {
        #region Создаём дефолтный контейнер, если его нет
        if (input == null)
        {
            // A null input is replaced by a fresh container with default configuration, so the
            // type check below passes and Grace builds its own container.
            input = new DependencyInjectionContainer(new InjectionScopeConfiguration());
        }
        #endregion

        // Another container module (AutofacIocModule) builds the container: Grace stands aside.
        if (!(input is DependencyInjectionContainer injectionScope))
        {
            return;
        }

        _logger.Trace(setti.startLog);
        _ioc = new GraceContainerAdapter(injectionScope);
        // _ioc is assigned before Configure runs, so Container already returns the adapter while
        // module registrations execute.
        _ioc.container.Configure(new_ioc_registration);
    }
    #endregion

    #region Second overridings
    public void InitializeHostBuilder(IHostBuilder builder)
    {
        _logger.Trace("GraceIoC.InitializeHostBuilder");
        // A container module named in the module list (AutofacIocModule) takes Grace's place.
        bool replaced = false;
        // The |= keeps replaced true once any other IIocModule is seen, and this module is
        // excluded by reference comparison.
        StartupModules.Instance.Each(startup => replaced |= startup is IIocModule && startup != this, "IIocModule");
        if (replaced)
        {
            return;
        }
        //Регистрируем провайдер приложения
        builder.UseServiceProviderFactory(new GraceServiceProviderFactory(null));
        //Регистрируем провайдер функций BELLAREN
        builder.ConfigureContainer<object>((builderContext, container) =>
        {
            // Runs when the host configures the container: every IServiceCollectionInitialized
            // module, this one included, receives the container builder produced by the factory.
            StartupModules.Instance.Each((startup) =>
            {
                if (startup is IServiceCollectionInitialized module)
                {
                    module.ConfigureContainer(container);
                }
            }, "IServiceCollectionInitialized");
        });
    }
    #endregion

    /// <summary>
    /// Создание нового модуля Ioc контейнера
    /// </summary>
    /// <param name="registrationBlock"></param>
    private void new_ioc_registration(IExportRegistrationBlock registrationBlock)
    {
        _logger.Trace("GraceIoC.new_ioc_registration.start");
        var builder = new RegistrationBuilder(registrationBlock);
        _logger.Trace("GraceIoC.new_ioc_registration.registrationContainerModules");
        //Регистрируем 
        registrationBlock.ExportInstance<IContainerAccess>(this);
        // IContainerAccess always resolves to this module instance, while each scope gets its own
        // GraceContainerScope as IContainerScope.
        registrationBlock.Export<GraceContainerScope>().As<IContainerScope>().Lifestyle.SingletonPerScope();
        _logger.Trace("GraceIoC.new_ioc_registration.end");
        // Module registrations run after the Grace-specific exports, and each module's Configure
        // receives the same RegistrationBuilder over this block.
        StartupModules.Instance.Each((startup) =>
        {
            startup.Configure(builder);
        }, "new_ioc_registration");

    }

    public void AfterInitializeServiceCollection(IServiceCollectionContext context)
    {
        
    }
}
