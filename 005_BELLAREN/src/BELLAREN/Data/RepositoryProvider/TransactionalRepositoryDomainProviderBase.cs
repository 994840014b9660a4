/*
 * Hands out the injected transactional repository after the first ORM provider that recognises it
 * has configured it. Get walks the providers in order and calls SetUpRepository with a null group
 * on the first match. It then returns the repository as a completed task, or a completed task
 * holding null when there is no repository or no provider matches.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Data.Core;

namespace BELLAREN.Data.RepositoryProvider
{
    public class TransactionalRepositoryDomainProviderBase<TTransactionalDomain>
        : ITransactionalRepositoryProvider<TTransactionalDomain>
        where TTransactionalDomain : ITransactionalDomain
    {
        private ITransactionalRepository<TTransactionalDomain> _repository;
        private IEnumerable<IOrmRepositoryProvider> _repositoryOrmProviders;

        public TransactionalRepositoryDomainProviderBase(
            ITransactionalRepository<TTransactionalDomain> repository,
            IEnumerable<IOrmRepositoryProvider> repositoryOrmProviders)
        {
            _repository = repository;
            _repositoryOrmProviders = repositoryOrmProviders;
        }

        public Task<ITransactionalRepository> Get()
        {
            if (this._repository != null) {
                foreach (var provider in _repositoryOrmProviders) {
                    if (provider.IsOrmRepository(this._repository)) {
                        // The return value of SetUpRepository is discarded here, so the injected
                        // instance itself is what gets returned.
                        provider.SetUpRepository(this._repository, null);
                        return Task.FromResult((ITransactionalRepository)this._repository);
                    }
                }
            }
            return Task.FromResult<ITransactionalRepository>(null);
        }
    }
}
