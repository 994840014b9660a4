using System;
using System.Collections.Generic;
using BELLAREN.Infrastructure.CommandGateway;

namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Mapa komend na kanały z konfiguracji.
    /// </summary>
    public interface ICommandsChannelMap
    {
        Dictionary<Type, ChannelDescriptorType> Index { get; }

        void Register(Type type, ChannelDescriptorType channel);
    }
}
