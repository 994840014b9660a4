/*
 * Extends the transactional repository with asynchronous LockBeforeUpdate calls for one entity or
 * a list, and an AddLocked call, each returning the resulting entities.
 */
using BELLAREN.Data.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELLAREN.DataNh.Core
{
    public interface INhTransactionalRepository<TDomain> : ITransactionalRepository<TDomain> where TDomain : ITransactionalDomain
    {
        Task<IList<TDomain>> LockBeforeUpdate(IList<TDomain> entities);

        Task<TDomain> LockBeforeUpdate(TDomain entity);

        Task<TDomain> AddLocked(TDomain entity);
    }
}
