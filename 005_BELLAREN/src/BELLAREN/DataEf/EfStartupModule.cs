using System.Collections.Generic;
using BELLAREN.Data.Connection;
using BELLAREN.Data.Core;
using BELLAREN.Data.RepositoryProvider;
using BELLAREN.DataEf.Core;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.DataEf
{
    /// <summary>
    /// Registers the provider that sets up the EF repositories.
    /// </summary>
    internal class EfStartupModule : StartupModuleBase
    {
        public override string Name => GetType().Name;

        public override void Configure(IRegistrationBuilder builder)
        {
            builder.Register<EfRepositoryProvider>().As<IOrmRepositoryProvider>(null).Scoped();
        }
    }

    /// <summary>
    /// Claims the repositories deriving from EfRepositoryBase and gives them the scope's connection
    /// manager and the registered EF mappings.
    /// </summary>
    internal class EfRepositoryProvider : IOrmRepositoryProvider
    {
        private readonly IDbConnectionManager _connectionManager;
        private readonly IEnumerable<IModelEfMapping> _mappings;

        public EfRepositoryProvider(IDbConnectionManager connectionManager, IEnumerable<IModelEfMapping> mappings)
        {
            _connectionManager = connectionManager;
            _mappings = mappings;
        }

        public bool IsOrmRepository<TRepository>(TRepository repository) where TRepository : IRepository
        {
            return repository is EfRepositoryBase;
        }

        public IRepository SetUpRepository<TRepository>(TRepository repository, string containerKey = null)
            where TRepository : IRepository
        {
            if (repository is EfRepositoryBase efRepository)
            {
                efRepository.ConnectionManager = _connectionManager;
                efRepository.Mappings = _mappings;
            }
            return repository;
        }
    }
}
