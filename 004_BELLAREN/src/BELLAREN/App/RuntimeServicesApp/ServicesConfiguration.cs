namespace BELLAREN.App.RuntimeServicesApp
{
    /// <summary>
    /// Settings bound from configuration; every member is a plain settable property, so any of them
    /// may be left null when absent from the source.
    /// </summary>
    public class ServicesConfiguration
    {
        /// <summary>
        /// Prefich for new Http Commands made with api scaffolding
        /// </summary>
        public string ServiceConfigurationPrefix { get; set; }
        public ServicesConfigurationService[] ApplicationServices { get; set; }

        /// <summary>
        /// Further configuration keys (appended to the root key) whose services are loaded as well.
        /// </summary>
        public string[] IncludeServiceConfiguration { get; set; }
    }
    public class ServicesConfigurationService
    {
        /// <summary>
        /// Service name
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// The service's assembly file; a service without it is not loaded.
        /// </summary>
        public string AssemblyPath { get; set; }
    }
}
