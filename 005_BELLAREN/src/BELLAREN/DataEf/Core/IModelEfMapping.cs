using Microsoft.EntityFrameworkCore;

namespace BELLAREN.DataEf.Core
{
    /// <summary>
    /// Entity Framework mapping of domain types; every registered mapping is applied to the model
    /// of the EF data context.
    /// </summary>
    public interface IModelEfMapping
    {
        void OnModelCreating(ModelBuilder modelBuilder);
    }

    /// <summary>
    /// The EF mapping of one domain type.
    /// </summary>
    public interface IDomainModelEfMapping<TDomain> : IModelEfMapping
        where TDomain : class
    {
    }
}
