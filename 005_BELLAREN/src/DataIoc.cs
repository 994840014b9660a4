/*
 * Registers, through startup modules, the per-database pieces the NHibernate layer needs. There
 * are two kinds: connection descriptors that pair a provider key with an ADO.NET connection type,
 * and configuration builders that turn an ICloudDataSource into an NHibernate Configuration and a
 * FluentNHibernate persistence configurer. Each module adds its class or classes to the container
 * as singletons under a shared interface, so consumers receive every registered implementation and
 * pick one by comparing DataSourceType with the data source's provider key.
 * ConfigurationSource.Factory takes the first builder whose key matches, so when two builders
 * share a key, the order of the injected sequence decides.
 */
using System;
using FluentNHibernate.Cfg.Db;
using BELLAREN.Data;
using BELLAREN.Data.Connection;
using BELLAREN.DataNh.Core;
using BELLAREN.DataNh.DbConfiguration;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.IoC;
using NHibernate.Cfg;

/// <summary>
/// Registers SqlServerConnectionConfiguration as an IDbConnectionConfiguration singleton for the
/// MSSQL key.
/// </summary>
internal class AuditStartupModule : StartupModuleBase
{
    public override string Name => "BELLAREN.DataNh.ConnectionSqlServerStartupModule";

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<SqlServerConnectionConfiguration>().As<IDbConnectionConfiguration>().Singleton();
    }
}

/// <summary>
/// Pairs the MSSQL provider key with the System.Data.SqlClient connection type. It carries no
/// connection string or other state, which is why one shared singleton instance is enough.
/// </summary>
internal class SqlServerConnectionConfiguration : IDbConnectionConfiguration
{
    public string DataSourceType => DataProviderType.MSSQL;

    public Type DbConnectionType => typeof(System.Data.SqlClient.SqlConnection);
}

internal class ConnectionStartupModule : StartupModuleBase
{
    public override string Name => "BELLAREN.DataNh.ConnectionSqLite2021StartupModule";

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<SqliteConnectionConfiguration>().As<IDbConnectionConfiguration>().Singleton();
    }
}

internal class SqliteConnectionConfiguration : IDbConnectionConfiguration
{
    public string DataSourceType => DataProviderType.SQLITE;

    public Type DbConnectionType => typeof(Microsoft.Data.Sqlite.SqliteConnection);
}

internal class EntityMappingStartupModule : StartupModuleBase
{
    public override string Name => "BELLAREN.DataNh.ConnectionPostgreStartupModule";

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<PostgresConnectionConfiguration>().As<IDbConnectionConfiguration>().Singleton();
    }
}

internal class PostgresConnectionConfiguration : IDbConnectionConfiguration
{
    public string DataSourceType => DataProviderType.POSTGRES;
    public Type DbConnectionType => typeof(Npgsql.NpgsqlConnection);
}

internal class GeneralStartupModule : StartupModuleBase
{
    public override string Name => "BELLAREN.DataNh.ConnectionOracleStartupModule";

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<OracleConnectionConfiguration>().As<IDbConnectionConfiguration>().Singleton();
    }
}

internal class OracleConnectionConfiguration : IDbConnectionConfiguration
{
    public string DataSourceType => DataProviderType.ORACLE;

    public Type DbConnectionType => typeof(Oracle.ManagedDataAccess.Client.OracleConnection);
}

internal class SchemaStartupModule : StartupModuleBase
{
    public override string Name => "BELLAREN.DataNh.ConnectionMySqlStartupModule";

    public override void Configure(IRegistrationBuilder builder)
    {
        // Two descriptors go under the same interface with distinct keys: MySQL_DATA for the
        // MySql.Data client and MySQL_CONNECTOR for MySqlConnector.
        builder.Register<MySqlDataConfiguration>().As<IDbConnectionConfiguration>().Singleton();
        builder.Register<MySqlConnectorConfiguration>().As<IDbConnectionConfiguration>().Singleton();
    }
}

internal class MySqlConnectorConfiguration : IDbConnectionConfiguration
{
    public string DataSourceType => DataProviderType.MySQL_CONNECTOR;
    public Type DbConnectionType => typeof(MySqlConnector.MySqlConnection);
}

internal class MySqlDataConfiguration : IDbConnectionConfiguration
{
    public string DataSourceType => DataProviderType.MySQL_DATA;
    public Type DbConnectionType => typeof(MySql.Data.MySqlClient.MySqlConnection);
}

internal class LoggingStartupModule : StartupModuleBase
{
    public override string Name => "BELLAREN.DataNh.Config.MSSQL";

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<NhSqlServerConfigurationBuilder>().As<IDbConfigurationBuilder>().Singleton();
    }
}

internal class NhSqlServerConfigurationBuilder : IDbConfigurationBuilder
{
    public string DataSourceType => DataProviderType.MSSQL;

    /// <summary>
    /// Returning null makes ConfigurationSource.Factory start from a fresh Fluently.Configure()
    /// instead of extending a prepared NHibernate Configuration.
    /// </summary>
    public Configuration Configure(ICloudDataSource dataSource)
    {
        return null;
    }

    /// <summary>
    /// Selects FluentNHibernate's SQL Server 2012 settings with StubConnectionProvider as the
    /// connection provider; the data source argument is not read.
    /// </summary>
    public IPersistenceConfigurer GetPersistenceConfigurer(ICloudDataSource dataSource)
    {
        var result = MsSqlConfiguration.MsSql2012
            .ConnectionString("TODO")
            .Provider<StubConnectionProvider>();

        return result;
    }
}

internal class NotificationStartupModule : StartupModuleBase
{
    public override string Name => "BELLAREN.DataNh.Config.Sqlite";

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<NhSqliteConfigurationBuilder>().As<IDbConfigurationBuilder>().Singleton();
    }
}

internal class NhSqliteConfigurationBuilder : IDbConfigurationBuilder
{
    public string DataSourceType => DataProviderType.SQLITE;

    /// <summary>
    /// Returns null like the SQL Server builder, so no naming strategy or other preset settings
    /// apply to SQLite.
    /// </summary>
    public Configuration Configure(ICloudDataSource dataSource)
    {
        return null;
    }

    /// <summary>
    /// Unlike the other builders, this one takes the connection string from
    /// dataSource.Configuration. It also swaps in SqliteDriver and SqliteQuoteDialect, so qualified
    /// names are flattened as that dialect describes.
    /// </summary>
    public IPersistenceConfigurer GetPersistenceConfigurer(ICloudDataSource dataSource)
    {
        var result = SQLiteConfiguration.Standard
            .ConnectionString(dataSource.Configuration)
            .Driver<SqliteDriver>()
            .Dialect<SqliteQuoteDialect>()
            .Provider<StubConnectionProvider>();

        return result;
    }
}

/// <summary>
/// Flattens catalog and table into one identifier instead of a dotted name. Quote characters are
/// stripped from each part, catalog and table are joined with an underscore, and one pair of quotes
/// is put back around the whole name if any part was quoted.
/// </summary>
internal class SqliteQuoteDialect : NHibernate.Dialect.SQLiteDialect
{
    /// <summary>
    /// Example: catalog app with table Users written in the dialect's quotes yields app_Users
    /// wrapped in one pair of quotes, while a null catalog with plain Users yields Users. The table
    /// must be non-null, because StartsWith is called on it unconditionally.
    /// </summary>
    public override string Qualify(string catalog, string schema, string table)
    {

        System.Text.StringBuilder qualifiedName = new System.Text.StringBuilder();
        bool quoted = false;

        if (!string.IsNullOrEmpty(catalog))
        {
            if (catalog.StartsWith(OpenQuote))
            {
                // Substring(1, Length - 1) drops only the first character. A catalog consisting of
                // just the open quote becomes empty, but an underscore is still appended.
                catalog = catalog.Substring(1, catalog.Length - 1);
                quoted = true;
            }

            if (catalog.EndsWith(CloseQuote))
            {
                catalog = catalog.Substring(0, catalog.Length - 1);
                quoted = true;
            }

            qualifiedName.Append(catalog).Append('_');
        }



        // The schema is unquoted only so that its quotes count toward the quoted flag; its text is
        // never appended to qualifiedName.
        if (!string.IsNullOrEmpty(schema))
        {
            if (schema.StartsWith(OpenQuote))
            {
                schema = schema.Substring(1, schema.Length - 1);
                quoted = true;
            }

            if (schema.EndsWith(CloseQuote))
            {
                schema = schema.Substring(0, schema.Length - 1);
                quoted = true;
            }

        }

        if (table.StartsWith(OpenQuote))
        {
            table = table.Substring(1, table.Length - 1);
            quoted = true;
        }

        if (table.EndsWith(CloseQuote))
        {
            table = table.Substring(0, table.Length - 1);
            quoted = true;
        }

        string finalName = qualifiedName.Append(table).ToString();

        // Quoting is all-or-nothing: one quoted part is enough to quote the whole joined result.
        return quoted ?
            $"{OpenQuote}{finalName}{CloseQuote}" :
            finalName;
    }
}

internal class RepositoryStartupModule : StartupModuleBase
{
    public override string Name => "BELLAREN.DataNh.Config.Postgreesql";

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<NhPostgresConfigurationBuilder>().As<IDbConfigurationBuilder>().Singleton();
    }
}

internal class NhPostgresConfigurationBuilder : IDbConfigurationBuilder
{
    public string DataSourceType => DataProviderType.POSTGRES;

    /// <summary>
    /// This is the only builder that returns a Configuration, so only Postgres data sources get
    /// this naming strategy before Fluently.Configure layers the mappings on top.
    /// </summary>
    public Configuration Configure(ICloudDataSource dataSource)
    {
        var cfg = new Configuration();
        cfg.SetNamingStrategy(new ReplacingNamingStrategy());
        return cfg;
    }

    public IPersistenceConfigurer GetPersistenceConfigurer(ICloudDataSource dataSource)
    {
        // The connection string is empty and the data source argument is not read; the connection
        // provider is StubConnectionProvider.
        var result = PostgreSQLConfiguration.Standard
            .ConnectionString(string.Empty)
            .Provider<StubConnectionProvider>();

        return result;
    }

    /// <summary>
    /// Wraps every table and column name in double quotes after removing any quotes already
    /// present, so PostgreSQL keeps the mapped names' letter case instead of folding them to
    /// lowercase. Example: Customer becomes "Customer", and an already quoted "Order" stays "Order"
    /// rather than gaining a second pair.
    /// </summary>
    private class ReplacingNamingStrategy : INamingStrategy
    {
        public string ClassToTableName(string element) { return GetUnderScores(element); }
        public string PropertyToColumnName(string element) { return GetUnderScores(element); }
        public string TableName(string element) { return GetUnderScores(element); }
        public string ColumnName(string element) { return GetUnderScores(element); }
        /// <summary>
        /// The table name comes from the property name alone; className is not used.
        /// </summary>
        public string PropertyToTableName(string className, string propertyName) { return GetUnderScores(propertyName); }

        /// <summary>
        /// An explicit column name wins; a null, empty or whitespace column name falls back to the
        /// property name.
        /// </summary>
        public string LogicalColumnName(string columnName, string propertyName)
        {
            if (!string.IsNullOrWhiteSpace(columnName))
            {
                return GetUnderScores(columnName);
            }

            return GetUnderScores(propertyName);
        }

        /// <summary>
        /// element must be non-null, because Replace is called on it directly. Interior quotes are
        /// removed as well, not just the outer ones.
        /// </summary>
        private static string GetUnderScores(string element)
        {
            element = element.Replace("\"", "");
            return string.Format("\"{0}\"", element);
        }
    }
}

internal class UnitOfWorkStartupModule : StartupModuleBase
{
    public override string Name => "BELLAREN.DataNh.Config.Oracle.ManagedDataClient";

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<NhOracleConfigurationBuilder>().As<IDbConfigurationBuilder>().Singleton();
    }
}

/// <summary>
/// Claims the ORACLE key but throws from both members, so any session factory built through it
/// fails. NhOracleConfigurationBuilder uses the same key, and Factory takes the first match, so the
/// position of each in the injected sequence decides which one is used.
/// </summary>
internal class NhUnsupportedConfigurationBuilder : IDbConfigurationBuilder
{
    public string DataSourceType => DataProviderType.ORACLE;

    public Configuration Configure(ICloudDataSource dataSource)
    {
        throw new Exception("Not supported Oracle client < 2.81.3.0.  Please reference Oracle.ManagedDataAccess");
    }

    public IPersistenceConfigurer GetPersistenceConfigurer(ICloudDataSource dataSource)
    {
        throw new Exception("Not supported Oracle client < 2.81.3.0.  Please reference Oracle.ManagedDataAccess");
    }
}

internal class NhOracleConfigurationBuilder : IDbConfigurationBuilder
{
    public string DataSourceType => DataProviderType.ORACLE;

    public Configuration Configure(ICloudDataSource dataSource)
    {
        return null;
    }

    public IPersistenceConfigurer GetPersistenceConfigurer(ICloudDataSource dataSource)
    {
        // Uses FluentNHibernate's Oracle10 settings for the managed Oracle client with
        // StubConnectionProvider; the data source argument is not read.
        var result = OracleManagedDataClientConfiguration.Oracle10
            .ConnectionString("TODO")
            .Provider<StubConnectionProvider>();

        return result;
    }
}

internal class WarmupStartupModule : StartupModuleBase
{
    public override string Name => "BELLAREN.DataNh.Config.MySQL";

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<NhMySqlConfigurationBuilder>().As<IDbConfigurationBuilder>().Singleton();
        // Puts NhUnsupportedConfigurationBuilder, keyed ORACLE, into the same
        // IDbConfigurationBuilder sequence as NhOracleConfigurationBuilder.
        builder.Register<NhUnsupportedConfigurationBuilder>().As<IDbConfigurationBuilder>().Singleton();
    }
}

internal class NhMySqlConfigurationBuilder : IDbConfigurationBuilder
{
    /// <summary>
    /// Matches only the MySQL_DATA key, not MySQL_CONNECTOR.
    /// </summary>
    public string DataSourceType => DataProviderType.MySQL_DATA;

    public Configuration Configure(ICloudDataSource dataSource)
    {
        return null;
    }

    public IPersistenceConfigurer GetPersistenceConfigurer(ICloudDataSource dataSource)
    {
        var result = MySQLConfiguration.Standard
            .ConnectionString(string.Empty)
            .Provider<StubConnectionProvider>();

        return result;
    }
}
