namespace BELLAREN.Core.Runtimes.Configuration
{
    public static class RuntimeServicesAppConstants
    {
        /// <summary>
        /// The configuration file that lists the services (roles); includes are read from this name
        /// followed by the include name.
        /// </summary>
        public const string RUNTIMESERVICES_ROOT_CONFIGURATIONKEY = "runtimeservices";

        /// <summary>
        /// The section of that file bound to ServicesConfiguration.
        /// </summary>
        public const string RUNTIMESERVICES_CONFIGURATION_SECTIONKEY = "RuntimeServices";
    }
}
