/*
 * Adds typed access to a domain entity on top of the stateless session: a LINQ queryable, a
 * criteria factory, and lookups by string, long or int id.
 */
using BELLAREN.Data.Core;
using NHibernate;
using NHibernate.Linq;
using System.Linq;
using System.Threading.Tasks;

namespace BELLAREN.DataNh.Core
{
    /// <summary>
    /// impl. de <see cref="IRepositoryDomain{TDomain}"/>
    /// </summary>
    /// <typeparam name="TDomain">o tipo do domínio</typeparam>
    public abstract class NhRepositoryDomainBase<TDomain> : NhRepositoryBase, IRepositoryDomain<TDomain>
        where TDomain : class, IDomain
    {
        /// <summary>
        /// Each access builds a new LINQ query from the Session property.
        /// </summary>
        protected IQueryable<TDomain> DbSet { get { return this.Session.Query<TDomain>(); } }


        /// <summary>
        /// Used by the paging overloads that take no aliases, so those searches have no eager
        /// joins.
        /// </summary>
        protected ICriteria CreateQuery()
        {
            return this.Session.CreateCriteria<TDomain>();
        }

        /// <summary>
        /// The three GetById overloads differ only in the key type passed to GetAsync.
        /// </summary>
        public virtual Task<TDomain> GetById(string id)
        {
            return this.Session.GetAsync<TDomain>(id);
        }

        public virtual Task<TDomain> GetById(long id)
        {
            return this.Session.GetAsync<TDomain>(id);
        }

        public virtual Task<TDomain> GetById(int id)
        {
            return this.Session.GetAsync<TDomain>(id);
        }
    }
}
