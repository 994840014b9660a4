/*
 * Provides write operations over an NHibernate session for one domain type, together with a
 * lock-and-shadow-copy scheme keyed by the context's transaction id. Plain Add and Update validate
 * first and then insert or update directly. The lock methods hand DomainTransactionHelper the
 * transaction data plus callbacks that insert, update or look up rows. Commit and Rollback both
 * work on the rows found by GetByLockTransaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BELLAREN.Data.Core;
using NHibernate.Linq;

namespace BELLAREN.DataNh.Core
{
    public abstract class NhCommandRepositoryDomainBase<TDomain> : NhRepositoryDomainBase<TDomain>, ICommandRepositoryDomain<TDomain>
        where TDomain : class, IDomain
    {
        /// <summary>
        /// Null, empty or whitespace-only transaction ids all count as no transaction.
        /// </summary>
        public bool IsTransaction => !string.IsNullOrWhiteSpace(this.Context.TransactionId);

        public virtual Task Add(TDomain domain)
        {
            // Validation runs before the insert, so a rejected domain never reaches the session.
            this.ValidateAdd(domain);
            return this.Session.InsertAsync(domain);
        }

        public virtual Task Update(TDomain domain)
        {
            this.ValidateUpdate(domain);
            return this.Session.UpdateAsync(domain);
        }

        #region NhLock
        /// <summary>
        /// Registers the runtime type in TransactionDomainsLog before updating. It serves as the
        /// update callback for the list overload of LockBeforeUpdate and for two of Commit's
        /// callbacks.
        /// </summary>
        private Task OnUpdateLocked(TDomain t)
        {
            this.TransactionDomainsLog.Register(t.GetType());
            return this.Session.UpdateAsync(t);
        }

        private void ValidateAdd(TDomain domain)
        {
            // Every ITransactionalDomain is refused here; AddLocked's insert callback does not
            // pass through this check.
            if (domain is ITransactionalDomain)
                throw new Exception("Não é possível pesquisar sem o repositorio de LOG " + typeof(TDomain).Name);
        }

        private void ValidateUpdate(TDomain domain)
        {
            // The cast assumes an ITransactionalDomain also implements INhTransactionalDomain;
            // otherwise it throws InvalidCastException. Non-transactional domains skip the check.
            if (domain is ITransactionalDomain && string.IsNullOrWhiteSpace(((INhTransactionalDomain)domain).LockTransactionShadowCopy))
                throw new Exception("Não foi consultado o LOG antes de atualizar a entidade " + typeof(TDomain).Name);
        }

        private Task<TDomain> GetLockByTransactionId(TDomain entity)
        {
            // Returns the first row that has a non-null shadow-copy value and the same
            // LockTransactionDomainId as the entity, or null if there is none.
            return Session.Query<TDomain>().Where(x => (x as INhTransactionalDomain<TDomain>).LockTransactionShadowCopy != null &&
                     (x as INhTransactionalDomain<TDomain>).LockTransactionDomainId == (entity as INhTransactionalDomain<TDomain>).LockTransactionDomainId).FirstOrDefaultAsync();
        }

        protected Task<List<TDomain>> GetByLockTransaction(string transactionId)
        {
            // Returns every row locked under the given id, both shadow copies and originals.
            return this.Session.Query<TDomain>().Where(t => (t as INhTransactionalDomain<TDomain>).LockTransactionId == transactionId).ToListAsync();
        }

        public virtual Task<IList<TDomain>> LockBeforeUpdate(IList<TDomain> entities)
        {
            return DomainTransactionHelper.LockForUpdate<TDomain>(this.Context.TransactionId, this.Context.TransactionDate, this.Clock, entities, OnUpdateLocked, this.OnAddLocked, this.GetLockByTransactionId);
        }

        public virtual Task<TDomain> LockBeforeUpdate(TDomain entity)
        {
            // Unlike the list overload, this update callback does not register the type in
            // TransactionDomainsLog.
            return DomainTransactionHelper.LockForUpdate<TDomain>(this.Context.TransactionId, this.Context.TransactionDate, this.Clock, entity, x => this.Session.UpdateAsync(x), this.OnAddLocked, this.GetLockByTransactionId);
        }

        public Task<TDomain> AddLocked(TDomain entity)
        {
            return DomainTransactionHelper.AddLocked<TDomain>(this.Context.TransactionId, this.Context.TransactionDate, entity, this.OnAddLocked);
        }

        private Task OnAddLocked(TDomain t)
        {
            this.TransactionDomainsLog.Register(t.GetType());
            return this.Session.InsertAsync(t);
        }
        #endregion

        #region Transaction
        public Task Commit()
        {
            return DomainTransactionHelper.Commit<TDomain>(this.Context.TransactionId, x => this.Session.DeleteAsync(x), x => Task.CompletedTask, this.OnUpdateLocked, this.OnUpdateLocked, this.GetByLockTransaction);
        }

        public async Task Rollback()
        {
            // The shadow copies of the transaction are deleted and the originals unlocked.
            foreach (var entity in await this.GetByLockTransaction(this.Context.TransactionId))
            {
                var domain = (INhTransactionalDomain)entity;
                // ToUpper makes the flag match case-insensitively; a null flag gives null, so that
                // row is treated as an original.
                if (domain.LockTransactionShadowCopy?.ToUpper() == ShadowCopyFlags.YES)
                {
                    await this.Session.DeleteAsync(entity);
                    continue;
                }
                // Clearing all three lock fields and saving the entity unlocks the original row.
                domain.LockTransactionId = null;
                domain.LockTransactionDate = null;
                domain.LockTransactionDomainId = null;
                await this.Session.UpdateAsync(entity);
            }
        }
        #endregion

    }
}
