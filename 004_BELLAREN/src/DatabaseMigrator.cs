/*
 * Runs FluentMigrator up-migrations for one module assembly against one data source. RunMigrations
 * first lets every startup module that is an IMigrationModule run BeforeUpgrade. It then opens a
 * container scope, builds a dedicated FluentMigrator service provider around a MigrationContext
 * holding that scope, applies every pending migration and finally calls AfterUpgrade. The command
 * timeout is read once from configuration in the constructor. Each module gets its own version
 * table, named from a hash of its assembly name.
 */
using FluentMigrator.Runner;
using FluentMigrator.Runner.Initialization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Migrations;
using BELLAREN.Infrastructure.MigrationsFluent;

internal class DatabaseMigrator
{
    private static ILogger _logger = LogManager.Get(StringTable.GetString(32143));
    private readonly IContainerAccess _containerAccess;
    private readonly TimeSpan _timeout;

    public DatabaseMigrator(IContainerAccess containerAccess, IBellarenConfigurationBuilder builder)
    {
        _containerAccess = containerAccess;
        // Read only here, so configuration changes after construction do not affect later runs of
        // this instance.
        _timeout = GetTimeout(builder);
    }

    public void RunMigrations(Assembly module, string containerKey, ICloudDataSource dataSource)
    {
        _logger.Trace(StringTable.GetString(27080), module.FullName, containerKey, dataSource.DataSourceType);

        var migrationContext = new MigrationContext();

        migrationContext.DataSource = dataSource;
        migrationContext.ContainerKey = containerKey;
        migrationContext.MigrationModule = module;

        ApplicationStartupModules.GetInstance().Each(startupModule => GetModule<IMigrationModule>(startupModule)?.BeforeUpgrade(migrationContext), StringTable.GetString(26656));

        using (var upgradeScope = _containerAccess.Container.CreateScope())
        {
            // Set before CreateServices so the context registered in the migration provider
            // already exposes the open scope to migrations.
            migrationContext.Scope = upgradeScope;

            using (var serviceScope = CreateServices(
                migrationContext.MigrationModule,
                migrationContext,
                upgradeScope).CreateScope())
            {
                Update(serviceScope.ServiceProvider);
            }
        }

        // Not reached when Update throws, so AfterUpgrade only runs after a successful upgrade.
        ApplicationStartupModules.GetInstance().Each(startupModule => GetModule<IMigrationModule>(startupModule)?.AfterUpgrade(migrationContext), StringTable.GetString(26694));
    }

    private T GetModule<T>(IStartupModule startupModule)
    {
        // Returns null for modules that do not implement T, and the callers skip those through the
        // ?. operator.
        return startupModule is T module ? module : default(T);
    }

    /// <summary>
    /// Generates name of version table name, based on module name
    /// </summary>
    /// <param name="module"></param>
    /// <returns></returns>
    private string GenerateVersiontableName(Assembly module)
    {
        var assemblyName = module.GetName();
        var name = assemblyName.Name.ToLower();

        using (var hasher = new SHA1Managed())
        {
            // Hashing the lowercased name keeps the table name the same whatever the casing of the
            // assembly name.
            var byteHash = hasher.ComputeHash(Encoding.UTF8.GetBytes(name));
            StringBuilder hashBuilder = new StringBuilder(byteHash.Length * 2);
            foreach (byte n in byteHash)
                hashBuilder.Append(n.ToString(StringTable.GetString(29068)));
            var hash = hashBuilder.ToString().ToLower();

            // Example: an assembly named A.B.C is lowered to a.b.c and split into a, b, c, so the
            // result is the first 20 hash characters followed by b. A single-part name a gives the
            // 20 characters followed by a. A name made only of dots leaves the whole hash without
            // a suffix.
            var names = name.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (names.Length == 1)
            {
                hash = hash.Substring(0, 20) + names[0];
            }
            else if (names.Length > 1)
            {
                hash = hash.Substring(0, 20) + names[1];
            }

            return hash.ToLower();
        }
    }

    private IServiceProvider CreateServices(Assembly module, MigrationContext context, IContainerScope scope)
    {
        return new ServiceCollection()
            .AddFluentMigratorCore()
            .AddSingleton<IContainerScope>(scope)
            .AddSingleton<IMigrationContext>(context)
            .Configure<TypeFilterOptions>(o =>
            {
            })
            .ConfigureRunner(
                (builder) =>
                {
                    // The provider is chosen by comparing DataSourceType with four string-table
                    // values; when none match, no database provider is added to the runner.
                    var dataSourceType = context.DataSource.DataSourceType;
                    if (dataSourceType == StringTable.GetString(26665))
                    {
                        builder = builder.AddSQLite();
                    }
                    else if (dataSourceType == StringTable.GetString(26739))
                    {
                        builder = builder.AddSqlServer();
                    }
                    else if (dataSourceType == StringTable.GetString(26729))
                    {
                        builder = builder.AddPostgres();
                    }
                    else if (dataSourceType == StringTable.GetString(29077))
                    {
                        builder = builder.AddOracle12CManaged();
                    }

                    builder
    .WithGlobalConnectionString(context.DataSource.Configuration)
    .WithGlobalCommandTimeout(_timeout)
    .WithVersionTable(new VersionTableMetaData(GenerateVersiontableName(module)))
    .ScanIn(module).For.Migrations();
                })
            .AddLogging(lb => lb.AddFluentMigratorConsole())
            .BuildServiceProvider(false);
    }

    private void Update(IServiceProvider serviceProvider)
    {
        try
        {
            var runner = serviceProvider.GetRequiredService<IMigrationRunner>();
            runner.MigrateUp();
        }
        catch (Exception ex)
        {
            _logger.Trace(ex, StringTable.GetString(29172));
            // Rethrows the same exception after logging, so the caller of RunMigrations sees the
            // failure with its original stack trace.
            throw;
        }
    }

    private TimeSpan GetTimeout(IBellarenConfigurationBuilder builder)
    {
        var config = ((Microsoft.Extensions.Configuration.IConfiguration)builder.Build(StringTable.GetString(28726)))
            .GetSection(StringTable.GetString(28784))
            .Get<FluentMigratorConfiguration>();
        // A missing section, a missing value or a negative number all fall back to 300 seconds;
        // for example, 45 yields 45 seconds.
        if (config == null || config.FluentMigratorCommandTimeout == null || config.FluentMigratorCommandTimeout < 0)
            return TimeSpan.FromSeconds(300);
        // Zero is passed on as TimeSpan.Zero instead of being defaulted.
        if (config.FluentMigratorCommandTimeout == 0)
            return TimeSpan.Zero;
        return TimeSpan.FromSeconds((double)config.FluentMigratorCommandTimeout);
    }
}
