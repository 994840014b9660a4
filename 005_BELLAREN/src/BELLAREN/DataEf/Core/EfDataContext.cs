using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace BELLAREN.DataEf.Core
{
    /// <summary>
    /// EF context over one data source connection; its model is built from all registered
    /// IModelEfMapping instances.
    /// </summary>
    internal class EfDataContext : DbContext
    {
        private readonly IEnumerable<IModelEfMapping> _mappings;

        public EfDataContext(DbContextOptions options, IEnumerable<IModelEfMapping> mappings) : base(options)
        {
            _mappings = mappings;
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            foreach (var mapping in _mappings)
                mapping.OnModelCreating(modelBuilder);
        }
    }
}
