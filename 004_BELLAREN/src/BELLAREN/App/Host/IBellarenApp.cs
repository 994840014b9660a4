namespace BELLAREN.App.Host
{
    /// <summary>
    /// A built BELLAREN application.
    /// </summary>
    public interface IBellarenApp
    {
        /// <summary>
        /// Runs the application; blocks until it is stopped.
        /// </summary>
        void Run();
    }
}
