using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Data.Connection;
using BELLAREN.Data.Core;
using Microsoft.EntityFrameworkCore;

namespace BELLAREN.DataEf.Core
{
    /// <summary>
    /// Base of the repositories working through Entity Framework. The context is opened on first use
    /// over the connection of ContainerKey that IDbConnectionManager holds for the scope.
    /// </summary>
    public abstract class EfRepositoryBase : IRepository, IDisposable
    {
        internal IDbConnectionManager ConnectionManager { get; set; }
        internal IEnumerable<IModelEfMapping> Mappings { get; set; }

        private DbContext _dbContext;

        public abstract string ContainerKey { get; }

        protected async Task<DbContext> GetDbContext()
        {
            if (_dbContext != null)
                return _dbContext;

            var connection = await ConnectionManager.GetConnection(ContainerKey);
            var configuration = await ConnectionManager.GetConnectionConfiguration(ContainerKey);
            var options = new DbContextOptionsBuilder<EfDataContext>();
            if (configuration.DataSourceType == DataProviderType.POSTGRES)
                options.UseNpgsql(connection);
            else if (configuration.DataSourceType == DataProviderType.SQLITE)
                options.UseSqlite(connection);
            else if (configuration.DataSourceType == DataProviderType.MSSQL)
                options.UseSqlServer(connection);
            else
                throw new NotSupportedException("Entity Framework is not configured for data source type " + configuration.DataSourceType);

            _dbContext = new EfDataContext(options.Options, Mappings);
            return _dbContext;
        }

        public void Dispose()
        {
            _dbContext?.Dispose();
            _dbContext = null;
        }
    }
}
