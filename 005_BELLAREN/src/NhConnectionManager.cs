/*
 * Keeps NHibernate session factories and sessions per data-source key. ConfigurationSource builds
 * one session factory per key on first request. It loads the data source, picks the matching
 * IDbConfigurationBuilder by provider key, adds every FluentNHibernate mapping provider found in
 * the assemblies of the registered IModelNhMapping instances, and applies optional settings before
 * building. NhSessionStore asks it for the factory, gets a connection for the same key from
 * IDbConnectionManager, and opens a session bound to that connection, caching one regular and one
 * stateless session per key. Both classes dispose what they cached only through Dispose(), not
 * from their finalizers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentNHibernate;
using FluentNHibernate.Cfg;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Helpers;
using FluentNHibernate.Mapping.Providers;
using BELLAREN.Data.Connection;
using BELLAREN.DataNh.Core;
using BELLAREN.DataNh.DbConfiguration;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Logging;
using NHibernate;
using NHibernate.Tool.hbm2ddl;

/// <summary>
/// Caches sessions by data-source key in plain dictionaries that hold no locks.
/// </summary>
internal class NhSessionStore : ISessionProvider, IDisposable
{
    private readonly IDictionary<string, ISession> _sessions = new Dictionary<string, ISession>();
    private readonly IDictionary<string, IStatelessSession> _statelessSessions = new Dictionary<string, IStatelessSession>();
    private readonly ISessionFactoryProvider _nhSessionFactoryProvider;
    private readonly IDbConnectionManager _connectionProvider;
    private bool disposed;

    public NhSessionStore(ISessionFactoryProvider nhSessionFactoryProvider, IDbConnectionManager connectionManager)
    {
        _nhSessionFactoryProvider = nhSessionFactoryProvider;
        _connectionProvider = connectionManager;
    }

    public ISession OpenSession(string key)
    {
        ISession session;
        // A later call with the same key returns the cached session, so callers share one session
        // and its first-level cache until ReleaseSession removes it.
        if (!_sessions.TryGetValue(key, out session))
        {
            var factory = _nhSessionFactoryProvider.GetSessionFactory(key);
            // Blocks on the asynchronous connection lookup; GetAwaiter().GetResult() rethrows the
            // original exception rather than an AggregateException.
            var connection = _connectionProvider.GetConnection(key).GetAwaiter().GetResult();
            // The session is bound to the connection supplied here, not to one opened through the
            // factory's own connection provider.
            session = factory.WithOptions().Connection(connection).OpenSession();

            _sessions.Add(key, session);
        }

        return session;
    }

    public IStatelessSession OpenStatelessSession(string key)
    {
        // Stateless sessions are cached separately, so a key can have one of each at the same
        // time, and each kind makes its own GetConnection call.
        if (!this._statelessSessions.TryGetValue(key, out var session))
        {
            var factory = this._nhSessionFactoryProvider.GetSessionFactory(key);
            var connection = this._connectionProvider.GetConnection(key).GetAwaiter().GetResult();
            session = factory.OpenStatelessSession(connection);

            this._statelessSessions.Add(key,session);
        }

        return session;
    }
    /// <summary>
    /// Same lookup as OpenStatelessSession but awaits the connection. The dictionary is shared, so
    /// a session opened by either method is returned by both.
    /// </summary>
    public async Task<IStatelessSession> OpenStatelessSessionAsync(string key)
    {
        if (!this._statelessSessions.TryGetValue(key, out var session))
        {
            var factory = this._nhSessionFactoryProvider.GetSessionFactory(key);
            var connection = await this._connectionProvider.GetConnection(key);
            session = factory.OpenStatelessSession(connection);
        
            this._statelessSessions.Add(key,session);
        }

        return session;
    }

    /// <summary>
    /// Only regular sessions are released; a stateless session for the key stays cached until
    /// Dispose. Unknown keys are ignored.
    /// </summary>
    public void ReleaseSession(string key)
    {
        if (_sessions.TryGetValue(key, out var session))
        {
            session.Dispose();

            _sessions.Remove(key);
        }
    }

    #region to dispose

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~NhSessionStore()
    {
        Dispose(false);
    }

    /// <summary>
    /// The finalizer path (disposing false) touches no sessions, because managed objects may
    /// already be finalized; it only sets the flag.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (this.disposed) return;
        if (disposing)
        {
            foreach (var session in _sessions.Values)
            {
                session.Dispose();
            }
            _sessions.Clear();

            foreach (var session in _statelessSessions.Values) session.Dispose();
            _statelessSessions.Clear();
        }

        disposed = true;
    }

    #endregion
}

/// <summary>
/// Builds and caches one ISessionFactory per key in a ConcurrentDictionary and disposes them all on
/// Dispose.
/// </summary>
internal class ConfigurationSource : ISessionFactoryProvider, IDisposable
{
    private static readonly ILogger Log = LogManager.Get(nameof(ConfigurationSource));

    private readonly ConcurrentDictionary<string, ISessionFactory> _sessionFactories =
        new ConcurrentDictionary<string, ISessionFactory>();

    private readonly IServiceConfiguration _serviceConfiguration;
    private readonly IEnumerable<IModelNhMapping> _enumerableMapping;
    private readonly IEnumerable<IDbConfigurationBuilder> _dbConfiguration;
    private bool disposed;

    public ConfigurationSource(
        IServiceConfiguration serviceConfiguration,
        IEnumerable<IModelNhMapping> enumerableMapping,
        IEnumerable<IDbConfigurationBuilder> dbConfiguration)
    {
        _serviceConfiguration = serviceConfiguration;
        _enumerableMapping = enumerableMapping;
        _dbConfiguration = dbConfiguration;
    }

    public ISessionFactory GetSessionFactory(string key)
    {
        // GetOrAdd may run Factory more than once when two threads request a new key together;
        // only one result is stored, and both callers get that one.
        return _sessionFactories.GetOrAdd(key, Factory);
    }

    private ISessionFactory Factory(string sessionFactoryKey)
    {
        // The check sits inside the factory, so a disposed instance still returns factories
        // already cached but refuses to build new ones.
        if (disposed) throw new ObjectDisposedException(nameof(ConfigurationSource));
        var dataSource = _serviceConfiguration.GetDataSourceSync(sessionFactoryKey);
        // The first builder whose provider key equals the data source's wins. With no match, both
        // values below are null, and Fluently.Configure() proceeds with a null persistence
        // configurer.
        var configurationBuilder = _dbConfiguration.FirstOrDefault(x => x.DataSourceType == dataSource.DataSourceType);
        var initialConfiguration = configurationBuilder?.Configure(dataSource);
        var persistenceConfigurer = configurationBuilder?.GetPersistenceConfigurer(dataSource);

        // A non-null Configuration, such as the one carrying the Postgres naming strategy, is
        // extended rather than replaced.
        var nhConfiguration  =
            (initialConfiguration != null
                ? Fluently.Configure(initialConfiguration)
                : Fluently.Configure()
            ).Database(persistenceConfigurer)
                .Mappings(m =>
                {
                    var fluentMappings = m.FluentMappings;
                    var autoImport = this._serviceConfiguration.GetSettingSync("nhibernate.config.autoImport")?.GetValue()?.Trim();
                    // The comparison is exact after Trim: only the lowercase text false turns
                    // auto-import off, while False or a missing setting leaves the default.
                    if (autoImport == "false")
                    {
                        fluentMappings = fluentMappings.Conventions.Setup(mappings =>
                        {
                            mappings.Add<IHibernateMappingConvention>(AutoImport.Never());
                        });
                    }

                    // The set is shared across all mappings, so a provider type is added only
                    // once. This covers an assembly referenced by several IModelNhMapping
                    // instances and a type implementing both provider interfaces.
                    var loaded = new HashSet<Type>();
                    foreach (IModelNhMapping mapping in _enumerableMapping)
                    {
                        // Every type in the mapping's assembly that is assignable to
                        // IMappingProvider is added, not only the mapping type itself.
                        foreach (var entityType in mapping.GetType().Assembly.GetTypes()
                                                        .Where(t => typeof(IMappingProvider).IsAssignableFrom(t)))
                        {
                            if (!loaded.Contains(entityType))
                            {
                                Log.Trace("Add to Mapping IMappingProvider : {0}", entityType.Name);
                                fluentMappings.Add(entityType);
                            }

                            loaded.Add(entityType);
                        }
                        foreach (var entityType in mapping.GetType().Assembly.GetTypes()
                                                        .Where(t => typeof(IIndeterminateSubclassMappingProvider).IsAssignableFrom(t)))
                        {
                            if (!loaded.Contains(entityType))
                            {
                                Log.Trace("Add to Mapping IIndeterminateSubclassMappingProvider : {0}", entityType.Name);
                                fluentMappings.Add(entityType);
                            }

                            loaded.Add(entityType);
                        }
                    }
                });
        var autoUpdate = this._serviceConfiguration.GetSettingSync("nhibernate.config.autoUpdate")?.GetValue()?.Trim();
        // With Execute(true, false, false), SchemaExport writes the create script to standard
        // output without running it against the database. The callback runs when the session
        // factory is built.
        if (autoUpdate == "true")
        {
            nhConfiguration = nhConfiguration.ExposeConfiguration(cfg =>
            {
                new SchemaExport(cfg).Execute(true, false, false);
            });
        }
        var debug = this._serviceConfiguration.GetSettingSync("nhibernate.config.debug")?.GetValue()?.Trim();
        // Console diagnostics are enabled only for the exact lowercase text true.
        if (debug == "true")
        {
            Log.Trace("loading nhibernate diagnostics");
            nhConfiguration = nhConfiguration.Diagnostics(d => d.OutputToConsole().Enable()); 
        }

        return nhConfiguration.BuildSessionFactory();
    }

    #region IDisposable Support

    /// <summary>
    /// Disposes every cached factory only on explicit disposal; afterwards, Factory throws
    /// ObjectDisposedException for any key not yet cached.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (this.disposed) return;
        if (disposing)
        {
            foreach (var value in this._sessionFactories.Values)
            {
                value.Dispose();
            }

            this._sessionFactories.Clear();
        }

        this.disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~ConfigurationSource()
    {
        Dispose(false);
    }

    #endregion
}
