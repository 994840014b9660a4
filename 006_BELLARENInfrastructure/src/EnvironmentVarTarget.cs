namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Scope of environment variables.
    /// </summary>
    public enum EnvironmentVarTarget
    {
        /// <summary>
        /// Scope procesu
        /// </summary>
        Process,

        /// <summary>
        /// Użytkownik
        /// </summary>
        User,

        /// <summary>
        /// Komputer
        /// </summary>
        Machine
    }
}
