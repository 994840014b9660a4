namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Środowisko, w którym działa usługa
    /// </summary>
    public interface IEnvironment
    {
        /// <summary>
        /// Zwraca aktualne środowisko
        /// LOCAL, TEST, PRODUCTION
        /// </summary>
        /// <returns>Nazwa środowiska</returns>
        string Name { get; }
    }
}
