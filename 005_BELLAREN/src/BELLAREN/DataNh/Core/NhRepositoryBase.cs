/*
 * Base for NHibernate repositories: holds the injected context, clock, domain log and session
 * provider, and opens sessions from the provider keyed by ContainerKey.
 */
using BELLAREN.Data.Core;
using BELLAREN.Data.Transaction;
using BELLAREN.Infrastructure;
using NHibernate;
using System.Threading.Tasks;

namespace BELLAREN.DataNh.Core
{
    /// <summary>
    /// base de todos os providers de repository com nhibernate
    /// </summary>
    public abstract class NhRepositoryBase : IRepository
    {
        internal IContext Context { get; set; }
        internal ITransactionDomainsLog TransactionDomainsLog { get; set; }
        internal IClock Clock { get; set; }

        internal ISessionProvider SessionStore { get; set; }

        public abstract string ContainerKey { get; }

        /// <summary>
        /// Full sessions always use ContainerKey and ignore SessionKeyOverride.
        /// </summary>
        public ISession SessionFull => this.SessionStore.OpenSession(this.ContainerKey);

        /// <summary>
        /// When set, this replaces ContainerKey as the key for stateless sessions only.
        /// </summary>
        internal string SessionKeyOverride = null;

        public IStatelessSession Session
        {
            get
            {
                return this.SessionStore.OpenStatelessSession(this.SessionKeyOverride ?? this.ContainerKey);
            }
        }

        /// <summary>
        /// Async counterpart of Session, resolving the key the same way.
        /// </summary>
        public async Task<IStatelessSession> SessionAsync()
        {
            return await this.SessionStore.OpenStatelessSessionAsync(this.SessionKeyOverride ?? this.ContainerKey);
        }
    }
}
