namespace BELLAREN.Infrastructure.Migrations;

/// <summary>
/// Deskryptor modułu do migracji
/// </summary>
public interface IUpgradeModuleDescriptor
{
    /// <summary>
    /// Name of the migration module.
    /// </summary>
    string Name { get; }
}
