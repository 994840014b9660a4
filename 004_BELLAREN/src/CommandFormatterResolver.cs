/*
 * Looks up the formatter registered for a command's exact runtime type and returns null when none
 * is registered; base types and interfaces are not searched.
 */
using BELLAREN.Infrastructure.Commands;
using System;

internal class CommandFormatterResolver : ICommandFormatterResolver
{
    private readonly ICommandsFormatterMap map;

    public CommandFormatterResolver(ICommandsFormatterMap map) => this.map = map;

    /// <summary>
    /// Resolve formatter to command
    /// </summary>
    /// <param name="command">Command</param>
    public ICommandFormatter ResolveFormatter(ICommandDto command)
    {
        Type type = ((object) command).GetType();
        return this.map.Index.ContainsKey(type) ? this.map.Index[type] : (ICommandFormatter) null;
    }
}
