namespace BELLAREN.Data.Core;

/// <summary>
/// A transactional repository of one domain type; registered per domain so that the transaction
/// participant can find it through ITransactionalRepositoryProvider&lt;TDomain&gt;.
/// </summary>
public interface ITransactionalRepository<TDomain> : ITransactionalRepository, IRepository
    where TDomain : ITransactionalDomain
{
}
