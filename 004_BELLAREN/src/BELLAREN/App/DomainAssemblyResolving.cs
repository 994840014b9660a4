using System;
using System.IO;
using System.Reflection;

namespace BELLAREN.App
{
    /// <summary>
    /// Resolves assemblies that the runtime could not find from the application folder, and reports
    /// the ones that cannot be loaded to the logger that was set.
    /// </summary>
    public static class DomainAssemblyResolving
    {
        private static Action<Exception> logger;
        private static bool installed;

        public static void SetLogger(Action<Exception> log)
        {
            logger = log;
            if (!installed)
            {
                installed = true;
                AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            }
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var name = new AssemblyName(args.Name).Name;
            var path = Path.Combine(AppContext.BaseDirectory, name + ".dll");
            try
            {
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            }
            catch (Exception ex)
            {
                logger?.Invoke(ex);
                return null;
            }
        }
    }
}
