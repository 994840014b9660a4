/*
 * Subclass of TestEntity3 that adds no members of its own.
 */
using BELLAREN.Data.Core;
using BELLAREN.Data.Core;

namespace BellarenTestRole.EfRepo
{
    public class TestEntity4 : TestEntity3
    {
        public TestEntity4()
        {
        }
    }
}
