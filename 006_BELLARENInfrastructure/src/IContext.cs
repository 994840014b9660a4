/*
 * Context carried with an action: PodmiotId, UzytkownikId, transaction fields whose date and
 * timeout are nullable, a transaction flag and a list of extra properties.
 */
using System;
using System.Collections.Generic;

namespace BELLAREN.Infrastructure
{
    public interface IContext
    {
        string PodmiotId { get; }

        string UzytkownikId { get; }

        string TransactionId { get; }

        string TransactionOwner { get; }

        string TransactionCommand { get; }

        string TransactionQueue { get; }

        DateTime? TransactionDate { get; }

        int? TransactionTimeout { get; }

        IList<IContextProperty> Properties { get; }

        bool IsTransaction { get; }
    }

    /// <summary>
    /// A context entry that has a key and a value read through GetValue().
    /// </summary>
    public interface IContextProperty
    {
        string Key { get; }

        string GetValue();
    }
}
