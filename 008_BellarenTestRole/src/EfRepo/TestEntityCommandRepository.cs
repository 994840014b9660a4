/*
 * Command repository for TestEntity3 built on the shared Entity Framework base class, with an
 * interface for requesting it.
 */
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Data.Core;
using BELLAREN.Data.Core;
using BELLAREN.DataEf.Core;

namespace BellarenTestRole.EfRepo
{
    public class TestEntity3CommandRepository : EfCommandRepositoryDomainBase<TestEntity3>, ITestEntity3CommandRepository
    {
        /// <summary>
        /// Passes the fixed key TEST to the base class.
        /// </summary>
        public override string ContainerKey => "TEST";
    }

    public interface ITestEntity3CommandRepository : ICommandRepositoryDomain<TestEntity3>
    {

    }
}
