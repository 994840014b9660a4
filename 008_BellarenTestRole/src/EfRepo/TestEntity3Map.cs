/*
 * Entity Framework Core mapping that stores TestEntity3 in a table named TestEntity3 when the
 * model is built.
 */
using Microsoft.EntityFrameworkCore;
using BELLAREN.DataEf.Core;

namespace BellarenTestRole.EfRepo
{
    public class TestEntity3Map : IDomainModelEfMapping<TestEntity3>, IModelEfMapping
    {
        public void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TestEntity3>().ToTable("TestEntity3");
        }
    }
}
