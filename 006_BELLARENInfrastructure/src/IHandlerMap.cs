using System;
using System.Collections.Generic;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Mapa typu wejścia (komendy/zdarzenia) na jeden typ handlera.
    /// </summary>
    public interface IHandlerMap<T>
    {
        IReadOnlyDictionary<Type, Type> Index { get; }

        Type Get(T command);
    }
}
