/*
 * Command repository contract for TestEntity that adds listing all entities, deleting one, and
 * finding those locked by a given transaction id.
 */
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Data.Core;
using BELLAREN.Data.Core;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace BellarenTestRole.NhRepo
{
    public interface ITestEntityCommandRepository : ICommandRepositoryDomain<TestEntity>
    {
        Task<List<TestEntity>> GetAll();
        Task Delete(TestEntity entity);
        Task<List<TestEntity>> GetLockedByTransaction(string transactionId);
    }
}
