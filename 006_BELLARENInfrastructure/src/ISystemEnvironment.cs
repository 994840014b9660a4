using System.Collections;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Access to the process environment, so it can be replaced in tests.
    /// </summary>
    public interface ISystemEnvironment
    {
        /// <summary>
        /// Zmienna systemowa
        /// </summary>
        /// <param name="variable"></param>
        /// <returns></returns>
        string GetEnvironmentVariable(string variable);

        string[] GetCommandLineArgs();

        /// <summary>
        /// Zwraca zmienne systemowe
        /// </summary>
        /// <param name="target">Kontekst zmiennych systemowych</param>
        /// <returns>Zmienne</returns>
        IDictionary GetEnvironmentVariables(EnvironmentVarTarget target);
    }
}
