/*
 * Memoises each type's assembly-qualified name in a process-wide dictionary; concurrent first
 * calls for one type may each compute it and store the same string.
 */
using System;
using System.Collections.Concurrent;

internal class TypeNameCache
{
    private static readonly ConcurrentDictionary<Type, string> assemblyQualifiedNames =
        new ConcurrentDictionary<Type, string>();

    public static string GetAssemblyQualifiedName(Type type)
    {
        if (assemblyQualifiedNames.TryGetValue(type, out var name))
        {
            return name;
        }

        name = type.AssemblyQualifiedName;
        assemblyQualifiedNames[type] = name;
        return name;
    }
}
