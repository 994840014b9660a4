/*
 * Issues command identifiers as new GUIDs in 32-digit hex form without hyphens, ignoring T.
 */
using System;
using BELLAREN.Infrastructure.Commands;

internal class CommandIdentityGenerator : ICommandIdentityGenerator
{
    /// <summary>
    /// Generates GUID.
    /// </summary>
    public string Generate<T>() => Guid.NewGuid().ToString("N");
}
