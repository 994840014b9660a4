/*
 * Reads a configuration file for module type names and further configuration files, follows those
 * files recursively, loads each named type's assembly and records the resulting types.
 * ForEachModule triggers loading, then creates one instance per recorded type and passes those
 * assignable to T to the callback. Visited paths are remembered, so each file is read at most once
 * and cycles between files end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BELLAREN.AppCommon.Configuration;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Logging;
using Microsoft.Extensions.Configuration;

internal class ModuleLoader : IDisposable
{
    /// <summary>
    /// Visited configuration paths, compared as exact strings, so two spellings of one file are
    /// read twice.
    /// </summary>
    private HashSet<string> loaded = new HashSet<string>();
    private HashSet<Type> types = new HashSet<Type>();
    private readonly string modulePath;
    private readonly static ILogger logger = LogManager.Get("Modules");

    public ModuleLoader(string _modulePath)
    {
        this.modulePath = _modulePath;
    }

    public void Dispose()
    {
        // After this, HasModules, RegisterType and ForEachModule throw NullReferenceException
        // because types is null.
        this.types = null;
    }

    public void ForEachModule<T>(Action<T> onLoaded)
    {
        // Repeated calls read no file again, since the root path is already marked visited, but
        // each call creates fresh instances.
        this.LoadAssemblies();
        if (onLoaded != null)
        {
            foreach (var type in this.types)
            {
                // Needs a public parameterless constructor; instances that are not a T are created
                // and then discarded.
                var inst = Activator.CreateInstance(type);
                if (inst != null && inst is T typedInstance)
                {
                    onLoaded(typedInstance);
                }
            }
        }
    }

    private void LoadAssemblies()
    {
        this.Load(this.modulePath);
    }

    private void Load(string path)
    {
        if (this.loaded.Contains(path))
        {
            return;
        }

        logger.Trace("Next configuration file {0}", path);
        // Marked before reading, so a file that lists itself or a parent returns at the check
        // above.
        this.loaded.Add(path);

        int counter = 0;

        var moduleSettings = ConfigurationBinder.Get<ModulesConfiguration>(BellarenConfigurationBuilder.Build(path).GetSection(BellarenConfigurationSettingKeys.CloudModules));

        if (moduleSettings?.BellarenModules?.Length > 0)
        {
            foreach (string t in moduleSettings.BellarenModules)
            {
                if (this.TryLoadModuleType(t, path))
                {
                    counter++;
                }
            }
        }

        if (moduleSettings?.ConfigurationFiles?.Length > 0)
        {
            foreach (string c in moduleSettings.ConfigurationFiles)
            {
                // Nested names are joined to the root modulePath, not to the including file's
                // path, and are followed depth-first.
                this.Load(this.modulePath + BellarenConfiguration.BACKSLASH + c);
            }
        }
    }

    public bool HasModules()
    {
        return this.types.Count > 0;
    }

    public bool TryLoadModuleType(string type, string path)
    {
        logger.Trace("Load assembly:{0}, path:{1}", type, path);
        // If no loaded assembly's full name equals the whole entry, the second comma-separated
        // part is loaded; "Shop.Module, Shop" loads "Shop". An entry without a comma throws
        // IndexOutOfRangeException.
        if (!System.AppDomain.CurrentDomain.GetAssemblies().Any(x => x.FullName == type))
        {
            var assemblyName = type.Split(',').Select(m => m.Trim()).ToArray()[1];
            AppDomain.CurrentDomain.Load(assemblyName);
        }

        logger.Trace("Assembly loaded. Now try to get type {0}, path {1}", type, path);

        // This overload returns null for an unknown type, so RegisterType then throws.
        var assemblyType = System.Type.GetType(type);

        logger.Trace("Retrieved type {0} from {1}. Assembly {2} loaded properly.", assemblyType?.FullName, type, path);

        return this.RegisterType(assemblyType);
    }

    /// <summary>
    /// HashSet ignores a type already present, yet this still returns true.
    /// </summary>
    public bool RegisterType(Type type)
    {
        if (type != null)
        {
            this.types.Add(type);
            return true;
        }

        throw new Exception("Type is null");
    }
}
