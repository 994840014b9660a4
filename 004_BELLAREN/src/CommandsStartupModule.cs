/*
 * At startup, reads the CommandsChannels section of commands-channels.json and registers each
 * listed command type with its channel in the channel map. Entries whose type name does not
 * resolve are logged as warnings and skipped. Entries with a blank channel are skipped without a
 * log line. An empty or missing list registers nothing, and startup completes synchronously.
 */
using BELLAREN.Common;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.CommandGateway;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using C = BELLAREN.AppCommon.Commands.CommandConfiguration;

internal class CommandsStartupModule : StartupModuleBase
{
    private static ILogger logger = LogManager.Get(nameof (CommandsStartupModule));
    private static Dictionary<string, Type> sign = new Dictionary<string, Type>();

    public override string Name => nameof (CommandsStartupModule);

    public override Task StartAsync(IStartupContext context)
    {
        CommandsStartupModule.logger.Trace(nameof (StartAsync), Array.Empty<object>());
        IConfigurationRoot config = BellarenConfigurationBuilder.Build("commands-channels.json");
        if (config != null)
        {
            // Get returns null when the section has no values, and the null-conditional Count
            // check below treats that case like an empty list.
            List<C> source = config.GetSection("CommandsChannels").Get<List<C>>();
            if (source?.Count > 0)
            {
                CommandsStartupModule.logger.Trace("Channels set {Count}", (object) source.Count);
                ICommandsChannelMap resolve1 = context.Container.Resolve<ICommandsChannelMap>();
                ICommandsFormatterMap resolve2 = context.Container.Resolve<ICommandsFormatterMap>();
                foreach (C c in source)
                {
                    // Type.GetType needs an assembly-qualified name unless the type lives in the
                    // calling assembly or mscorlib; otherwise it returns null and the warning
                    // branch runs.
                    Type type = Type.GetType(c.Command);
                    if (type != (Type) null)
                    {
                        if (!string.IsNullOrWhiteSpace(c.Channel))
                        {
                            // The channel text is upper-cased before GetEnumValue converts it, so
                            // names that differ only in case convert from the same text.
                            ChannelDescriptorType channel = c.Channel.ToUpper().GetEnumValue<ChannelDescriptorType>();
                            resolve1.Register(type, channel);
                        }
                    }
                    else
                        CommandsStartupModule.logger.Warn("Command type not found: {Command}", (object) c.Command);
                }
            }
        }
        return Task.CompletedTask;
    }
}
