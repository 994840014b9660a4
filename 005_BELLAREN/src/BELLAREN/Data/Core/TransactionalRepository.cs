/*
 * A transactional repository reports whether a transaction is active and commits or rolls back
 * asynchronously; its provider is chosen by a type parameter constrained to ITransactionalDomain.
 */
namespace BELLAREN.Data.Core;

using System.Threading.Tasks;

public interface ITransactionalRepository
{
    bool IsTransaction { get; }

    Task Rollback();

    Task Commit();
}

public interface ITransactionalRepositoryProvider<TTransactionalDomain>
    where TTransactionalDomain : ITransactionalDomain
{
    Task<ITransactionalRepository> Get();
}
