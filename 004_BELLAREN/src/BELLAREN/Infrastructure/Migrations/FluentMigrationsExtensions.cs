using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BELLAREN.Infrastructure.Migrations;

/// <summary>
/// Assemblies with FluentMigrator migrations, by the data container they migrate; filled by the
/// roles at registration and read by the migration upgrade module at start.
/// </summary>
public static class FluentMigrationsExtensions
{
    private static readonly ConcurrentDictionary<string, List<Assembly>> Migrations =
        new ConcurrentDictionary<string, List<Assembly>>(StringComparer.OrdinalIgnoreCase);

    public static void RegisterFluentMigratorAssemblyType(this ISetupRoot root, Assembly assembly, string containerKey)
    {
        var assemblies = Migrations.GetOrAdd(containerKey, _ => new List<Assembly>());
        lock (assemblies)
        {
            if (!assemblies.Contains(assembly))
                assemblies.Add(assembly);
        }
    }

    public static string[] GetContainers()
    {
        return Migrations.Keys.ToArray();
    }

    public static ICollection<Assembly> GetMigrations(string containerId)
    {
        if (!Migrations.TryGetValue(containerId, out var assemblies))
            return new List<Assembly>();
        lock (assemblies)
        {
            return assemblies.ToList();
        }
    }
}
