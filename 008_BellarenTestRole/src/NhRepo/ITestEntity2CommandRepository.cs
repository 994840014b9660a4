using BELLAREN.Data.Core;

namespace BellarenTestRole.NhRepo
{
    public interface ITestEntity2CommandRepository : ICommandRepositoryDomain<TestEntity2>
    {
    }

    public interface ITestEntity5CommandRepository : ICommandRepositoryDomain<TestEntity5>
    {
    }
}
