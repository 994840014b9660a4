using System.Reflection;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure.Migrations;

/// <summary>
/// Kontekst migracji
/// </summary>
public interface IMigrationContext
{
    /// <summary>
    /// Nazwa kontenera bazodanowego
    /// </summary>
    string ContainerKey { get; }

    /// <summary>
    /// Źródło danych całego kontenera
    /// </summary>
    ICloudDataSource DataSource { get; }

    /// <summary>
    /// Moduł migracji
    /// </summary>
    Assembly MigrationModule { get; }

    /// <summary>
    /// Scope konetera IoC
    /// </summary>
    IContainerScope Scope { get; }
}
