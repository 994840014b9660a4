/*
 * Adds settable lock fields to a transactional domain (shadow copy, transaction id, optional date,
 * domain id) and a ResetId operation.
 */
using BELLAREN.Data.Core;
using System;

namespace BELLAREN.DataNh
{
    public interface INhTransactionalDomain : ITransactionalDomain
    {
        string LockTransactionShadowCopy { get; set; }

        string LockTransactionId { get; set; }
        DateTime? LockTransactionDate { get; set; }
        string LockTransactionDomainId { get; set; }

        void ResetId();
    }
}
