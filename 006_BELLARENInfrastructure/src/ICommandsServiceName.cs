namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Określa nazwę usługi do pobrania konfiguracji komend
    /// </summary>
    public interface ICommandsServiceName
    {
        /// <summary>
        /// Zwraca nazwę usługi
        /// </summary>
        /// <returns>Unikalną nazwę usługi</returns>
        string Name { get; }
    }
}
