/*
 * Keeps two separate lookups keyed by command type, one to a formatter object and one to a sign
 * string. Each is filled by its own Register overload and exposed through a property with a
 * private setter.
 */
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Logging;
using System;
using System.Collections.Generic;

internal class CommandFormatterMap : ICommandsFormatterMap
{
    /// <summary>
    ///  Index.
    /// </summary>
    private Dictionary<Type, ICommandFormatter> index;
    private Dictionary<Type, string> indexSign;
    private static ILogger logger = LogManager.Get(nameof (CommandFormatterMap));

    public Dictionary<Type, ICommandFormatter> Index
    {
        get => this.index;
        private set => this.index = value;
    }

    public Dictionary<Type, string> IndexSign
    {
        get => this.indexSign;
        private set => this.indexSign = value;
    }

    public CommandFormatterMap()
    {
        this.Index = new Dictionary<Type, ICommandFormatter>();
        this.IndexSign = new Dictionary<Type, string>();
    }

    public void Register(Type type, ICommandFormatter handler)
    {
        CommandFormatterMap.logger.Trace("Register {type} {handler}", (object) type.FullName, (object) handler);
        // Indexer assignment means a repeated type replaces its earlier formatter instead of
        // throwing; the sign overload behaves the same way.
        this.Index[type] = handler;
    }

    /// <summary>
    /// A string argument selects this overload, while a bare null literal would be ambiguous
    /// between the two overloads at compile time.
    /// </summary>
    public void Register(Type type, string sign)
    {
        CommandFormatterMap.logger.Trace("Register {type} {sign}", (object) type.FullName, (object) sign);
        this.IndexSign[type] = sign;
    }
}
