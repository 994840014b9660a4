namespace BELLAREN.Infrastructure.Logging
{
    /// <summary>
    /// Creates loggers; <see cref="LogManager"/> holds the current one.
    /// </summary>
    public interface ILoggerFactory
    {
        /// <summary>
        /// Called on the current factory before <paramref name="factory"/> replaces it.
        /// </summary>
        void BeforeChangeFactory(ILoggerFactory factory);

        /// <summary>
        /// Called on the previous factory after <paramref name="factory"/> has replaced it.
        /// </summary>
        void AfterChangeFactory(ILoggerFactory factory);

        void Configure();

        ILogger GetLogger(string name);

        ILoggerEnricher GetEnricher();
    }
}
