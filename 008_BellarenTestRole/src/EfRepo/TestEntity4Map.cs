/*
 * Entity Framework Core mapping that stores TestEntity4 in its own table, named TestEntity4.
 */
using Microsoft.EntityFrameworkCore;
using BELLAREN.DataEf.Core;

namespace BellarenTestRole.EfRepo
{
    public class TestEntity4Map : IDomainModelEfMapping<TestEntity4>, IModelEfMapping
    {
        public void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TestEntity4>().ToTable("TestEntity4");
        }
    }
}
