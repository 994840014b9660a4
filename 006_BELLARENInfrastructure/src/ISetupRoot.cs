namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Setup aplikacji
    /// </summary>
    public interface ISetupRoot
    {
        /// <summary>
        /// Identyfikator aplikacji
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Plik konfiguracji aplikacji
        /// </summary>
        string ConfigPath { get; }

        /// <summary>
        /// Dodaj moduł aplikacji
        /// </summary>
        /// <param name="module">Moduł aplikacji</param>
        void AddStartupModule(IStartupModule module);
    }
}
