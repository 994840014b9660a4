using System;
using System.Collections.Generic;
using System.Linq;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.IoC;

static class ServiceLog
{
    /// <summary>
    /// Created once when the type is first used. Callers still use ?. in case Get returns null.
    /// </summary>
    public static readonly ILogger Logger = LogManager.Get(StringTable.GetString(29924));
}

/// <summary>Maps each input type (command/event) to a single handler type.</summary>
class SingleHandlerMap<T> : IHandlerMap<T>, IHandlerRegister
{
    readonly Dictionary<System.Type, System.Type> _actionMap;

    /// <summary>Registered command/event handlers keyed by input type.</summary>
    public IReadOnlyDictionary<Type, Type> Index => _actionMap;

    /// <summary>Initializes a new instance of the <see cref="SingleHandlerMap{T}"/> class.</summary>
    public SingleHandlerMap() => _actionMap = new Dictionary<Type, Type>();

    /// <inheritdoc />
    public void Register(System.Type input, System.Type handleType)
    {
        ServiceLog.Logger?.Trace(StringTable.GetString(29477), input.Name);
        // A duplicate registration is not rejected: it logs a warning and the last handler wins.
        if (_actionMap.ContainsKey(input))
        {
            ServiceLog.Logger?.Warn(StringTable.GetString(29586), handleType, input);
        }
        _actionMap[input] = handleType;
    }

    /// <inheritdoc />
    public System.Type Get(T command)
    {
        // Lookup uses the runtime type exactly, so a subclass of a registered input type finds no
        // handler and gets null.
        var type = command.GetType();
        if (_actionMap.ContainsKey(type))
        {
            return _actionMap[type];
        }
        return default;
    }
}

/// <summary>Maps each input type (command/event) to a set of handler types.</summary>
class MultiHandlerMap<T> : IHandlersMap<T>, IHandlerRegister
{
    readonly Dictionary<System.Type, HashSet<Type>> _actionMap;

    /// <summary>Registered command/event handlers keyed by input type.</summary>
    public IReadOnlyDictionary<Type, IReadOnlyCollection<Type>> Index => _actionMap.ToDictionary(k => k.Key, v => v.Value as IReadOnlyCollection<Type>);

    /// <summary>Initializes a new instance of the <see cref="MultiHandlerMap{T}"/> class.</summary>
    public MultiHandlerMap() => _actionMap = new Dictionary<System.Type, HashSet<System.Type>>();

    /// <inheritdoc />
    public void Register(System.Type input, System.Type handleType)
    {
        if (!_actionMap.ContainsKey(input))
        {
            _actionMap[input] = new HashSet<Type>();
        }

        // The HashSet drops the same handler registered twice for an input and only logs it, so
        // each handler runs once.
        if(!_actionMap[input].Add(handleType))
        {
            ServiceLog.Logger?.Warn(StringTable.GetString(29680), handleType, input);
        }
    }

    /// <inheritdoc />
    public IReadOnlyCollection<Type> Get(T command)
    {
        var type = command.GetType();
        if (_actionMap.ContainsKey(type))
        {
            return _actionMap[type];
        }
        // An unregistered input type yields an empty collection, never null.
        return Array.Empty<System.Type>();
    }
}
