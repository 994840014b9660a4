namespace BELLAREN.App.Host
{
    /// <summary>
    /// Builds a BELLAREN application over <see cref="BELLAREN.AppCommon.Hosts.BellarenHost"/>.
    /// </summary>
    public interface IBellarenAppBuilder
    {
        static IBellarenAppBuilder CreateDefaultBuilder() => new BellarenAppBuilder();

        /// <summary>
        /// Command-line arguments for the host; they must be set before <see cref="Build"/>.
        /// </summary>
        IBellarenAppBuilder SetArgs(string[] args);

        IBellarenApp Build();
    }
}
