/*
 * Declares how to tell whether a repository is handled by an ORM and how to prepare it, optionally
 * under a container key.
 */
using BELLAREN.Data.Core;
using BELLAREN.Data;

namespace BELLAREN.Data.RepositoryProvider
{
    public interface IOrmRepositoryProvider
    {
        bool IsOrmRepository<TRepository>(TRepository repository) where TRepository : IRepository;
        IRepository SetUpRepository<TRepository>(TRepository repository, string containerKey = null) where TRepository : IRepository;
    }
}
