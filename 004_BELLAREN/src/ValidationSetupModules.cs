using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Messaging;

/// <summary>
/// Setup-tier check of the message configuration (IMessageConfigurationMapper as
/// IConfigurationStartupValidation).
/// </summary>
internal class MessageConfigurationValidationSetupModule : StartupModuleBase
{
    public override string Name => nameof(MessageConfigurationValidationSetupModule);

    public override Task StartAsync(IStartupContext context)
    {
        return context.Container.Resolve<IMessageConfigurationMapper>() is IConfigurationStartupValidation validation
            ? validation.ValidateOnStart()
            : Task.CompletedTask;
    }
}

/// <summary>
/// Setup-tier module of the command configuration; the channel map itself is read and checked by
/// CommandsStartupModule.
/// </summary>
internal class CommandsValidationSetupModule : StartupModuleBase
{
    public override string Name => nameof(CommandsValidationSetupModule);
}
