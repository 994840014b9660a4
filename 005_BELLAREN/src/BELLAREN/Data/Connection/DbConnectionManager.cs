/*
 * Keeps one open database connection per distinct data source so that repeated requests for the
 * same source reuse it. GetConnection resolves the data source key through the context
 * configuration and builds a cache key from the source type and configuration string. On a miss,
 * it takes the first registered connection configuration whose type matches, creates that
 * connection type by reflection with the configuration string as its argument, opens it and caches
 * it. Dispose closes and disposes every cached connection, while the finalizer path leaves them
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Data.Core;

namespace BELLAREN.Data.Connection
{
    class DbConnectionManager : IDbConnectionManager, IDisposable
    {
        /// <summary>
        /// Keyed by GetCloudStoreKey rather than by data source key, so two keys that resolve to
        /// the same type and configuration share one connection.
        /// </summary>
        private IDictionary<string, DbConnection> _connections = new Dictionary<string, DbConnection>();
        private readonly IContextConfiguration _contextConfiguration;
        private IEnumerable<IDbConnectionConfiguration> _dataConnectionConfigurations;
        private bool _disposed;

        public DbConnectionManager(IContextConfiguration contextConfiguration, IEnumerable<IDbConnectionConfiguration> dataConnectionConfigurations)
        {
            this._contextConfiguration = contextConfiguration;
            this._dataConnectionConfigurations = dataConnectionConfigurations;
        }

        public async Task<DbConnection> GetConnection(string dataSourceKey)
        {
            var dataSource = await _contextConfiguration.GetDataSource(dataSourceKey);
            // The key is plain concatenation: type "SQLITE" with configuration "Data Source=a.db"
            // gives "SQLITEData Source=a.db".
            var cloudStoreKey = GetCloudStoreKey(dataSource);
            if (!_connections.TryGetValue(cloudStoreKey, out DbConnection result)) {
                var connectionConfiguration = _dataConnectionConfigurations.FirstOrDefault(x => x.DataSourceType == dataSource.DataSourceType);
                if (connectionConfiguration == null) {
                    throw new NotImplementedException("No database driver registered yet. You need to referenece Data project or registering any of IDbConnectionConfiguration to DIContainer");
                }
                // DbConnectionType needs a public constructor taking a single string, which
                // receives the data source's configuration string.
                result = Activator.CreateInstance(connectionConfiguration.DbConnectionType, dataSource.Configuration) as DbConnection;
                // The connection is cached only once it is open.
                await result.OpenAsync();

                _connections.Add(cloudStoreKey, result);
            }

            return result;
        }

        public async Task<DbConnectionConfiguration> GetConnectionConfiguration(string dataSourceKey)
        {
            var dataSource = await _contextConfiguration.GetDataSource(dataSourceKey);
            return new DbConnectionConfiguration
            {
                DataSourceType = dataSource.DataSourceType,
                Configuration = dataSource.Configuration
            };
        }

        private string GetCloudStoreKey(ICloudDataSource cloudDataSource)
        {
            if (cloudDataSource == null)
                return string.Empty;

            return cloudDataSource.DataSourceType + cloudDataSource.Configuration;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DbConnectionManager()
        {
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed) {
                // Connections are touched only on an explicit Dispose, because from the finalizer
                // they may already have been finalized themselves.
                if (disposing) {
                    foreach (var dbConnection in _connections.Values) {
                        dbConnection.Close();
                        dbConnection.Dispose();
                    }
                    _connections.Clear();
                }

                // Set on both paths, so a second Dispose call does nothing.
                _disposed = true;
            }
        }    
    }
}
