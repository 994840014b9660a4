/*
 * Stores one channel descriptor per command type. It asks the attribute reader first for a queue
 * attribute, then for an HTTP one, and falls back to a plain queue descriptor when neither is
 * present.
 */
using System;
using System.Collections.Concurrent;
using BELLAREN.Infrastructure.CommandGateway;
using BELLAREN.Infrastructure.Commands;

internal class ChannelDescriptorCache
{
    #region Atrybuty

    private readonly ConcurrentDictionary<Type, ChannelDescriptor> commandTypeChannels;
    private readonly BELLAREN.Infrastructure.CommandGateway.ChannelResolvers.IChannelAttributeReader channelAttributeReader;


    #endregion Atrybuty

    #region Konstruktor

    public ChannelDescriptorCache(BELLAREN.Infrastructure.CommandGateway.ChannelResolvers.IChannelAttributeReader channelAttributeReader)
    {
        this.channelAttributeReader = channelAttributeReader;
        commandTypeChannels = new ConcurrentDictionary<Type, ChannelDescriptor>();
    }

    #endregion Konstruktor

    #region Publiczne

    public ChannelDescriptor GetDescriptor(ICommandDto command)
    {
        if (command == null)
        {
            throw new ArgumentNullException(nameof(command));
        }

        var t = command.GetType();
        ChannelDescriptor channel;

        // A hit skips reflection. On a miss, parallel calls for the same type may each compute a
        // descriptor, but TryAdd keeps only the first stored while each caller returns its own.
        if (commandTypeChannels.TryGetValue(t, out channel))
            return channel;

        if (!channelAttributeReader.TryGet(ChannelDescriptorType.Queue, command, out channel)
            && !channelAttributeReader.TryGet(ChannelDescriptorType.Http, command, out channel))
        {
            // Example: a command type with neither attribute is cached and returned as a Queue
            // descriptor built without a name.
            channel = new ChannelDescriptor(ChannelDescriptorType.Queue);
        }
        commandTypeChannels.TryAdd(t, channel);
        return channel;
    }

    #endregion Publiczne
}
