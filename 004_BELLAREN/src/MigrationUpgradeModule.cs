/*
 * Upgrades database schemas container by container. For each container, it gathers the migration
 * assemblies and the non-null data sources, then runs every assembly against every data source.
 * Containers lacking either are logged and skipped. Any exception is logged and rethrown, so the
 * upgrade as a whole fails.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Add.Configuration;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Migrations;

internal class MigrationUpgradeModule : IUpgradeModuleDescriptor, IUpgradeModule
{
    #region FIELDS

    private readonly DatabaseMigrator _migrator;
    private readonly IServiceConfiguration _serviceConfiguration;
    /// <summary>
    /// The logger is static, so all instances share it.
    /// </summary>
    private static ILogger _logger = LogManager.Get(@"Upgrade");

    #endregion // FIELDS
    #region PROPERTIES

    public string Name => States.Resources.UPG_ALTER_SCHEMAS_ID;
    #endregion // PROPERTIES
    #region CONSTRUCTORS

    public MigrationUpgradeModule(DatabaseMigrator migrator, IServiceConfiguration serviceConfiguration)
    {
        _migrator = migrator;
        _serviceConfiguration = serviceConfiguration;
    }

    #endregion // CONSTRUCTORS
    #region METHODS

    /// <summary>
    /// Runs the schema migrations of each container against each of its cloud data sources.
    /// </summary>
    public async Task UpgradeAsync()
    {
        try
        {
            var containerIds = FluentMigrationsExtensions.GetContainers();
            _logger.Trace(States.Resources.LOG_METHOD_ENTER + States.Resources.MSG_CONTAINERS_S, containerIds?.Length);
            // A null or empty container list ends the upgrade with nothing migrated.
            if (containerIds == null || containerIds.Length == 0)
                return;

            foreach (var containerId in containerIds)
            {
                _logger.Trace(@"Upgrading container = '{0}'", containerId);
                var assemblies = FluentMigrationsExtensions.GetMigrations(containerId);
                // The condition is false for both a null and an empty collection; both cases fall
                // to the trace in the else branch.
                if (assemblies?.Count > 0)
                {
                    _logger.Trace(States.Resources.UPG_SCANNING_FOUND_S_SCHEMA_MIGRATIONS_ASSEMBLIES_IN_CONTAINER_S, assemblies?.Count, containerId);
                    // A container with no configured source (and no default) gives a null entry.
                    var cloudDatasources = (await _serviceConfiguration.GetDataSources(containerId))?.Where(x => x != null).ToList();
                    // After null entries are filtered out, the list can be empty even when the
                    // source returned entries.
                    if (cloudDatasources?.Count > 0)
                    {
                        _logger.Trace("Upgrading {0} cloud data sources with {1} assemblies and tables for tenant container: '{2}'",
                            cloudDatasources?.Count, assemblies?.Count, containerId);
                        // Data sources form the outer loop, so each source gets all assemblies
                        // before the next starts; two sources and three assemblies give six
                        // RunMigrations calls.
                        foreach (var cloudDatasource in cloudDatasources)
                        {
                            foreach (var assembly in assemblies)
                            {
                                // RunMigrations is called synchronously, so the sources and
                                // assemblies are migrated one at a time.
                                _migrator.RunMigrations(assembly, containerId, cloudDatasource);
                            }
                        }
                    }
                    else
                        _logger.Trace("No cloud data sources for tenant container: '{0}'", containerId);
                }
                else
                    _logger.Trace("{0} schema migration assemblies found for container = '{1}'", assemblies?.Count, containerId);
            }
        }
        catch (Exception x)
        {
            _logger.ErrorException(States.Resources.LOG_METHOD_EXC, x);
            // A bare throw keeps the original stack trace after logging.
            throw;
        }
    }

    #endregion // METHODS
}
