using System;
using System.Collections.Generic;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Mapa typu wejścia (komendy/zdarzenia) na zbiór typów handlerów.
    /// </summary>
    public interface IHandlersMap<T>
    {
        IReadOnlyDictionary<Type, IReadOnlyCollection<Type>> Index { get; }

        IReadOnlyCollection<Type> Get(T command);
    }
}
