using System;
using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Mapa typów komend na formatery.
    /// </summary>
    public interface ICommandsFormatterMap
    {
        Dictionary<Type, ICommandFormatter> Index { get; }

        Dictionary<Type, string> IndexSign { get; }

        void Register(Type type, ICommandFormatter handler);

        void Register(Type type, string sign);
    }
}
