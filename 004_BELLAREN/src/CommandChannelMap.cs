/*
 * Holds the command type to channel lookup that Register fills and that callers read through
 * Index, trace-logging each registration.
 */
using BELLAREN.Infrastructure.CommandGateway;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Logging;
using System;
using System.Collections.Generic;

internal class CommandChannelMap : ICommandsChannelMap
{
    /// <summary>
    /// Index.
    /// </summary>
    private Dictionary<Type, ChannelDescriptorType> index;
    private static ILogger logger = LogManager.Get(nameof (CommandChannelMap));

    public Dictionary<Type, ChannelDescriptorType> Index
    {
        get => this.index;
        private set => this.index = value;
    }

    public CommandChannelMap()
    {
        this.Index = new Dictionary<Type, ChannelDescriptorType>();
    }

    public void Register(Type type, ChannelDescriptorType channel)
    {
        // type.FullName is read for the log before the map is touched, so a null type throws
        // NullReferenceException here.
        CommandChannelMap.logger.Trace("Register {type} {channel}", (object) type.FullName, (object) channel);
        // Indexer assignment instead of Add: registering a type twice keeps the last channel
        // rather than throwing ArgumentException.
        this.Index[type] = channel;
    }
}
