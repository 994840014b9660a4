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
        public string HttpCommandsPrefix { get; set; }
        public ServicesConfigurationService[] Services { get; set; }

        /// <summary>
        /// If this value is not empty, the application .dll added will be only these.
        /// </summary>
        public string[] Include { get; set; }
    }
    public class ServicesConfigurationService
    {
        /// <summary>
        /// Service name
        /// </summary>
        public string Name { get; set; }
    }
}
