namespace BELLAREN.Infrastructure.Configuration;

/// <summary>
/// Źródło danych jako rozwiązane z usługi Discovery
/// </summary>
public interface ICloudDataSource
{
    /// <summary>
    /// Typ bazy danych
    /// </summary>
    string DataSourceType { get; }

    /// <summary>
    /// Konfiguracja połączenia
    /// </summary>
    string Configuration { get; }
}
