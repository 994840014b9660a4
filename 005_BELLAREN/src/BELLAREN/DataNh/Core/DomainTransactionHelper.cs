/*
 * Implements transactional row locking for domain objects that also implement
 * INhTransactionalDomain, where each locked original row is paired with a shadow copy that shares
 * its LockTransactionDomainId. LockForUpdate stamps an entity with the transaction id, date and a
 * fresh pairing id, persists it through the caller's update callback, then turns the same instance
 * into a shadow copy and persists it again as a new row. AddLocked creates shadow-only rows for
 * inserts. Commit loads everything locked by the transaction, moves each shadow onto its
 * original's id, clears the lock fields and hands rows back to the callbacks, which do all
 * persistence.
 */
namespace BELLAREN.DataNh.Core;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Data.Core;
using BELLAREN.Infrastructure;

/// <summary>
/// Transactional locking helper for domain objects based on shadow copies.
/// </summary>
public static class DomainTransactionHelper
  {
  /// <summary>
  /// Locks a collection of domain objects inside a transaction.
  /// </summary>
  public static async Task<IList<TDomain>> LockForUpdate<TDomain>(
    string ContextTransactionId,
    DateTime? ContextTransactionDate,
    IClock clock,
    IList<TDomain> entities,
    Func<TDomain, Task> actionUpdateEntity,
    Func<TDomain, Task> actionAddShadowCopyEntity,
    Func<TDomain, Task<TDomain>> actionGetshadoCopy
  )
    where TDomain : class, IDomain
    {
    // Results keep input order, but an element may be a different instance from its input when an
    // existing shadow copy is returned.
    IList<TDomain> domains = new List<TDomain>();

    // Null or empty input yields an empty list rather than an exception.
    if (entities != null && entities.Any())
      {
      // Entities are locked one at a time, each awaited before the next; an exception stops the
      // loop after earlier entities have already been passed to the callbacks.
      foreach (TDomain domain in entities)
        domains.Add(await LockForUpdate(ContextTransactionId, ContextTransactionDate, clock, domain, actionUpdateEntity, actionAddShadowCopyEntity, actionGetshadoCopy));
      }

    return domains;
    }


  /// <summary>
  /// Commits a transaction.
  /// </summary>
  public static async Task Commit<TDomain>(
    string ContextTransactionId,
    Func<TDomain, Task> actionDeleteShadowCopy,
    Func<TDomain, Task> actionBeforeSwapShadowCopy,
    Func<TDomain, Task> actionCommitUpdatedShadowCopy,
    Func<TDomain, Task> actionCommitInsertedShadowCopy,
    Func<string, Task<List<TDomain>>> actionGetAllLockedByTransaction
  )
    where TDomain : class, IDomain
    {
    // Validated before any callback runs.
    if (string.IsNullOrWhiteSpace(ContextTransactionId))
      throw new Exception("Transaction id is mandatory");

    IList<TDomain> collectionTransaction = await actionGetAllLockedByTransaction(ContextTransactionId);

    if (collectionTransaction?.Any() ?? false)
      {
      // Rows with a blank shadow flag are the originals locked by LockForUpdate. The filter is
      // lazy and rereads the flag; a shadow cleared earlier in this loop is yielded again but has
      // a null pairing id, finds no partner and is skipped.
      IEnumerable<TDomain> updaters = collectionTransaction.Where(
        (TDomain a) => string.IsNullOrWhiteSpace(((INhTransactionalDomain<TDomain>)a).LockTransactionShadowCopy)
      );
      if (updaters?.Any() ?? false)
        {
        foreach (TDomain lockedO2MEntity in updaters)
          {
          // The partner is the row with the same pairing id whose flag, upper-cased, equals
          // ShadowCopyFlags.YES.
          TDomain shadow = (TDomain)(collectionTransaction.FirstOrDefault((TDomain a) => (a as INhTransactionalDomain<TDomain>).LockTransactionDomainId == (lockedO2MEntity as INhTransactionalDomain<TDomain>).LockTransactionDomainId && (a as INhTransactionalDomain<TDomain>).LockTransactionShadowCopy?.ToUpper() == ShadowCopyFlags.YES) as INhTransactionalDomain<TDomain>);
          if (shadow != null)
            {
            // The shadow takes the original's id and is stripped of lock fields before it is
            // committed, so the committed row carries the shadow's values but no lock.
            await actionDeleteShadowCopy(shadow);
            await actionBeforeSwapShadowCopy(shadow);
            ((INhTransactionalDomain<TDomain>)shadow).SetId(lockedO2MEntity);
            TransactionLockForCommit((INhTransactionalDomain<TDomain>)shadow);
            await actionCommitUpdatedShadowCopy(shadow);
            }
          }
        }

      // Evaluated lazily after the first loop, so shadows merged above already have a null flag
      // and drop out; only shadows without an original, such as those from AddLocked, remain to be
      // committed as inserts.
      IEnumerable<TDomain> insertOnes = collectionTransaction.Where(
        (TDomain a) => (a as INhTransactionalDomain<TDomain>).LockTransactionShadowCopy?.ToUpper() == ShadowCopyFlags.YES
      );
      if (insertOnes?.Any() ?? false)
        {
        foreach (var item in insertOnes)
          {
          INhTransactionalDomain<TDomain> domain = ((INhTransactionalDomain<TDomain>)item);
          TransactionLockForCommit(domain);
          await actionCommitInsertedShadowCopy(domain as TDomain);
          }
        }
      }
    }

  /// <summary>
  /// Locks a new entity and stores it as a shadow copy.
  /// </summary>
  public static async Task<TDomain> AddLocked<TDomain>(
    string ContextTransactionId,
    DateTime? ContextTransactionDate,
    TDomain entity,
    Func<TDomain, Task> actionAddShadowCopy
  )
    where TDomain : class, IDomain
    {
    if (entity == null)
      throw new Exception("You can't pass null value to this method");

    INhTransactionalDomain? nHibernateTransactionalDomain = entity as INhTransactionalDomain;

    if (nHibernateTransactionalDomain == null)
      throw new Exception("Domain object must be an INhTransactionalDomain");

    // Any non-blank flag is rejected here, unlike LockForUpdate, which accepts the yes flag.
    if (nHibernateTransactionalDomain != null && !string.IsNullOrWhiteSpace(nHibernateTransactionalDomain.LockTransactionShadowCopy))
      throw new Exception($"Object is already a shadowcopy");

    // The lock assignment clears the flag, so the flag must be set after it.
    TransactionLockAssign(ContextTransactionId, ContextTransactionDate, nHibernateTransactionalDomain);
    nHibernateTransactionalDomain.LockTransactionShadowCopy = "Y";
    await actionAddShadowCopy(entity);

    return entity;
    }

  /// <summary>
  /// Locks an existing entity for update inside a transaction.
  /// </summary>
  public static async Task<TDomain> LockForUpdate<TDomain>(
    string ContextTransactionId,
    DateTime? ContextTransactionDate,
    IClock clock,
    TDomain entity,
    Func<TDomain, Task> actionUpdateEntity,
    Func<TDomain, Task> actionAddShadowCopyEntity,
    Func<TDomain, Task<TDomain>> actionGetshadoCopy
  )
    where TDomain : class, IDomain
    {
    // The cast runs before the null check, so a null entity fails with the interface message.
    var domain = entity as INhTransactionalDomain;
    if (domain == null)
      throw new Exception("Domain object must be an INhTransactionalDomain");
    if (string.IsNullOrWhiteSpace(ContextTransactionId))
      throw new Exception("Transaction id is mandatory");
    if (entity == null)
      throw new Exception("You can't pass null value to this method");

    // A flag matching ShadowCopyFlags.YES passes, so a shadow copy returned earlier can be locked
    // again in the same transaction.
    if (domain != null && !string.IsNullOrWhiteSpace(domain.LockTransactionShadowCopy))
      {
      if (domain.LockTransactionShadowCopy?.ToUpper() != ShadowCopyFlags.YES)
        throw new Exception($"Object is already a shadowcopy");
      }

    if (!ContextTransactionDate.HasValue)
      throw new Exception("Locking date must be not null. Transaction: " + ContextTransactionId);

    var lockingDate = ContextTransactionDate.Value;
    // Example: a transaction dated 12:00:00 fails once the clock passes 12:00:10; at exactly
    // 12:00:10 it still passes.
    if (lockingDate.AddSeconds(10) < clock.UtcNow)
      throw new Exception("Detected long locking (more than 10 seconds) on entity " + "Id: " + ContextTransactionId + " "
        + "LockDate: " + lockingDate.ToShortDateString() + ","
        + lockingDate.ToLongTimeString());

    if (!IsLocked(domain))
      {
      // Lock fields are set before the update so the original row is saved locked and carrying the
      // pairing id; the same instance then gets its id reset and is added as a second row sharing
      // that pairing id, and this shadow instance is returned.
      TransactionLockAssign(ContextTransactionId, ContextTransactionDate, domain);

      await actionUpdateEntity(entity);

      domain.LockTransactionShadowCopy = "Y";
      domain.ResetId();
      await actionAddShadowCopyEntity((TDomain)domain);

      return entity;
      }
    else
      {
      // An entity already locked by this transaction returns its shadow copy instead of being
      // locked again.
      if (domain.LockTransactionId != ContextTransactionId)
        {
        throw new Exception("Row is locked from another transaction (" + typeof(TDomain).Name + ": " + domain.LockTransactionId + ", " + domain.LockTransactionDomainId);
        }
      // The stored lock date gets the same 10-second check; a null date skips it.
      if (domain.LockTransactionDate != null)
        {
        DateTime lockDate = domain.LockTransactionDate.Value;
        if (lockDate.AddSeconds(10) < clock.UtcNow)
          throw new Exception("Detected long locking (more than 10 seconds) on entity (" + typeof(TDomain).Name + ": " + domain.LockTransactionId + ", " + domain.LockTransactionDomainId);
        }

      TDomain? lastest = await actionGetshadoCopy(entity);

      if (lastest == null)
        {
        domain.LockTransactionShadowCopy = "Y";
        domain.ResetId();
        await actionAddShadowCopyEntity((TDomain)domain);

        return entity;
        }
      else
        {
        return lastest;
        }
      }
    }

  #region Helper
  /// <summary>
  /// Only the lock id decides; the date and pairing id are not consulted.
  /// </summary>
  private static bool IsLocked(INhTransactionalDomain Entity)
    {
    return !string.IsNullOrWhiteSpace(Entity.LockTransactionId);
    }

  private static void TransactionLockAssign(string transactionId, DateTime? lockTransactionDate, INhTransactionalDomain domain)
    {
    domain.LockTransactionId = transactionId;
    domain.LockTransactionDate = lockTransactionDate;
    // The "D" format gives 32 hex digits in 8-4-4-4-12 hyphenated groups.
    domain.LockTransactionDomainId = Guid.NewGuid().ToString("D");
    domain.LockTransactionShadowCopy = null;
    }

  /// <summary>
  /// Clearing the pairing id as well is what keeps an already merged shadow from matching again
  /// during Commit.
  /// </summary>
  private static void TransactionLockForCommit(INhTransactionalDomain domain)
    {
    domain.LockTransactionId = null;
    domain.LockTransactionDate = null;
    domain.LockTransactionDomainId = null;
    domain.LockTransactionShadowCopy = null;
    }
  #endregion
  }
