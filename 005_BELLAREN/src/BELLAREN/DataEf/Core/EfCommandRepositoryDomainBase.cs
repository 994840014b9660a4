using System.Threading.Tasks;
using BELLAREN.Data.Core;

namespace BELLAREN.DataEf.Core
{
    /// <summary>
    /// Writes and reads one domain type through Entity Framework; every write is saved at once.
    /// </summary>
    public abstract class EfCommandRepositoryDomainBase<TDomain> : EfRepositoryBase, ICommandRepositoryDomain<TDomain>
        where TDomain : class, IDomain
    {
        public async Task Add(TDomain domain)
        {
            var context = await GetDbContext();
            context.Set<TDomain>().Add(domain);
            await context.SaveChangesAsync();
        }

        public async Task Update(TDomain domain)
        {
            var context = await GetDbContext();
            context.Set<TDomain>().Update(domain);
            await context.SaveChangesAsync();
        }

        public Task<TDomain> GetById(string id) => Find(id);

        public Task<TDomain> GetById(long id) => Find(id);

        public Task<TDomain> GetById(int id) => Find(id);

        private async Task<TDomain> Find(object id)
        {
            var context = await GetDbContext();
            return await context.Set<TDomain>().FindAsync(id);
        }
    }
}
