/*
 * Chooses a channel descriptor for a command and caches it per command type. ResolveChannel first
 * checks its own cache, then asks the service name resolver for a name. Transaction commands go
 * over HTTP, types listed in the channel map use the mapped type, types with a local handler use
 * LocalService, and the rest fall back to ChannelDescriptorCache. Every path that yields a
 * descriptor writes it back to the type cache, so later calls for the same type return at once.
 */
using BELLAREN.Infrastructure.CommandGateway.ChannelResolvers;
using System;
using System.Collections.Concurrent;
using BELLAREN.Infrastructure.CommandGateway;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Logging;

internal class ChannelResolver : IChannelResolver
{
    #region Atrybuty

    private static ILogger logger = LogManager.Get("BELLAREN.AppCommon.CommandGateway.ChannelResolvers.ChannelResolver");
    /// <summary>
    /// This cache is keyed by runtime command type and is separate from the one inside
    /// ChannelDescriptorCache; its entries are never removed.
    /// </summary>
    private readonly ConcurrentDictionary<Type, ChannelDescriptor> commandTypeChannels = new ConcurrentDictionary<Type, ChannelDescriptor>();
    private readonly ChannelDescriptorCache channelTypeResolver;
    private readonly BELLAREN.Infrastructure.CommandGateway.ICommandServiceNameResolver commandServiceNameResolver;
    private readonly BELLAREN.Infrastructure.Commands.ICommandHandlerMap commandHandlerMap;
    private readonly BELLAREN.Infrastructure.Commands.ICommandsChannelMap commandsChannelMap;

    #endregion Atrybuty

    #region Konstruktor

    public ChannelResolver(
         BELLAREN.Infrastructure.CommandGateway.ICommandServiceNameResolver commandServiceNameResolver,
        ChannelDescriptorCache channelTypeResolver,
        BELLAREN.Infrastructure.Commands.ICommandHandlerMap commandHandlerMap,
        BELLAREN.Infrastructure.Commands.ICommandsChannelMap commandsChannelMap)
    {
        this.commandHandlerMap = commandHandlerMap;
        this.commandsChannelMap = commandsChannelMap;
        this.commandServiceNameResolver = commandServiceNameResolver;
        this.channelTypeResolver = channelTypeResolver;
    }

    #endregion Konstruktor

    #region Private

    /// <summary>
    /// Builds a descriptor that carries the resolved service name and records it in the type cache
    /// before returning it.
    /// </summary>
    private ChannelDescriptor PrepareChannelDescriptor(ICommandDto command, ChannelDescriptorType type, string serviceName)
    {
        var result = new ChannelDescriptor(type, serviceName);
        AddChannelDescriptorToCache(result, command);
        return result;
    }

    #endregion Private

    #region IChannelMapper

    /// <summary>
    /// The serviceName argument is used only in the warning text; routing uses the name that the
    /// resolver derives from the command.
    /// </summary>
    public ChannelDescriptor ResolveChannel(string serviceName, ICommandDto command)
    {
        var cachedChanelDescriptor = GetCachedChannelDescriptor(command);

        if (cachedChanelDescriptor != null)
            return cachedChanelDescriptor;

        var channelServiceName = commandServiceNameResolver.GetServiceName(command);

        // Transaction commands are sent over HTTP even when the resolved service name is null or
        // empty.
        if (command is BELLAREN.AppCommon.Transactions.Common.TransactionCommandBase)
        {
            cachedChanelDescriptor = PrepareChannelDescriptor(command, ChannelDescriptorType.Http,
                channelServiceName);
        }

        else if (!string.IsNullOrEmpty(channelServiceName))
        {
            // The explicit channel map is checked before the handler map, so a type present in
            // both takes its mapped channel type.
            if (commandsChannelMap.Index.ContainsKey(command.GetType()))
            {
                cachedChanelDescriptor = PrepareChannelDescriptor(command, commandsChannelMap.Index[command.GetType()], channelServiceName);
            }
            else if (commandHandlerMap.Index.ContainsKey(command.GetType()))
            {
                cachedChanelDescriptor = PrepareChannelDescriptor(command, ChannelDescriptorType.LocalService, channelServiceName);
            }
            else
            {
                
                var channelDescriptor = channelTypeResolver.GetDescriptor(command);
                AddChannelDescriptorToCache(channelDescriptor, command);
                cachedChanelDescriptor = channelDescriptor;
            }
        }
        else
        {
            // With no service name, null is returned and nothing is cached, so the lookup runs
            // again on the next call for that type.
            logger.Warn("Nie znaleziono konsumenta dla polecenia {0}. Wysłalnie za pomocą rozwiązania komunikacji asynchronicznej.", serviceName);
        }

        return cachedChanelDescriptor;
    }

    private void AddChannelDescriptorToCache(ChannelDescriptor channelDescriptor, ICommandDto command)
    {
        try
        {
            if (command != null && channelDescriptor != null)
            {
                // AddOrUpdate overwrites any descriptor that a concurrent call stored for the same
                // type.
                commandTypeChannels.AddOrUpdate(command.GetType(), channelDescriptor, (q,x) => channelDescriptor);
            }
        }
        catch (Exception e)
        {
            // A caching failure is only logged, and the caller still returns the descriptor it
            // built.
            logger.WarnException("Nie udało się dodać deksryptora do bufora kanałów: " + command?.GetType()?.FullName + "; Wysłanie będzie bez bufora", e);
        }
    }
    
    private ChannelDescriptor GetCachedChannelDescriptor(ICommandDto command)
    {
        if (command != null)
        {
            ChannelDescriptor channelDescriptor = null;
            var t = command.GetType();

            if (commandTypeChannels.TryGetValue(t, out channelDescriptor))
                return channelDescriptor;
        }

        return null;
    }

    #endregion IChannelMapper
}
