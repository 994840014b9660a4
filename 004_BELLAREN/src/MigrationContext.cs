using System.Reflection;
using FluentMigrator.Runner;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Migrations;

/// <summary>
/// Carries what a module's migrations need: the data source, the container key, the assembly being
/// migrated and the scope of the upgrade. The setters are internal, so only this assembly fills it
/// in.
/// </summary>
internal class MigrationContext : IMigrationContext
{
    /// <summary>
    /// The container key
    /// </summary>
    private string _containerKey;
    /// <summary>
    /// The data source
    /// </summary>
    private ICloudDataSource _dataSource;
    /// <summary>
    /// The migration module
    /// </summary>
    private Assembly _migrationModule;
    /// <summary>
    /// The scope
    /// </summary>
    private IContainerScope _scope;

    /// <summary>
    /// Gets the container key.
    /// </summary>
    /// <value>
    /// The container key.
    /// </value>
    public string ContainerKey
    {
        get { return _containerKey; }
        internal set { _containerKey = value; }
    }

    /// <summary>
    /// Gets the data source.
    /// </summary>
    /// <value>
    /// The data source.
    /// </value>
    public ICloudDataSource DataSource
    {
        get { return _dataSource; }
        internal set { _dataSource = value; }
    }

    /// <summary>
    /// Gets the migration module.
    /// </summary>
    /// <value>
    /// The migration module.
    /// </value>
    public Assembly MigrationModule
    {
        get { return _migrationModule; }
        internal set { _migrationModule = value; }
    }

    /// <summary>
    /// Gets the scope.
    /// </summary>
    /// <value>
    /// The scope.
    /// </value>
    public IContainerScope Scope
    {
        get { return _scope; }
        internal set { _scope = value; }
    }
}
