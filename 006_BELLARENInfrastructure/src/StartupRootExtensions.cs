namespace BELLAREN.Infrastructure
{
    public static class StartupRootExtensions
    {
        /// <summary>
        /// Adds a new instance of <typeparamref name="T"/> to the setup root.
        /// </summary>
        public static void AddStartupModule<T>(this ISetupRoot root) where T : IStartupModule, new()
        {
            root.AddStartupModule(new T());
        }

        /// <summary>
        /// Adds a new instance of <typeparamref name="T"/> to the module list before the host is built.
        /// </summary>
        public static void AddAdditionalModule<T>(IStartupModules modules) where T : IStartupModule, new()
        {
            modules.AddStartupModule(new T());
        }

        /// <summary>
        /// The module name for logs, or its type name when it has none.
        /// </summary>
        public static string _GetTypeOrName(this IStartupModule module)
        {
            return string.IsNullOrEmpty(module.Name) ? module.GetType().FullName : module.Name;
        }
    }
}
