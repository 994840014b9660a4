/*
 * Presents command and transaction fields as typed properties by reading the short-keyed values of
 * whichever context values provider is current at each access, so the results follow provider
 * changes.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using System;
using System.Collections.Generic;

internal class CommandContext : 
    ICommandContext,
    IContext
{
    private readonly IContextProvider provider;

    public CommandContext(IContextProvider provider)
    {
        this.provider = provider;
    }

    private string Get(string key)
    {
        // A null provider, or the absence of a current values provider, makes every property read
        // as null.
        return this.provider?.Get()?.GetValue(key);
    }

    public string CommandId => this.Get("CID");

    public string PodmiotId => this.Get("PID");

    public string UzytkownikId => this.Get("UID");

    public string TransactionId => this.Get("TID");

    public string TransactionCommand => this.Get("TRC");

    public string TransactionOwner => this.Get("TRO");

    public string TransactionQueue => this.Get("TRQ");

    /// <summary>
    /// A blank value gives null, and any text not in the exact yyyyMMdd_HHmmss layout makes
    /// ParseExact throw FormatException.
    /// </summary>
    public DateTime? TransactionDate => this.Get("TRD") is string s && !string.IsNullOrWhiteSpace(s) ? new DateTime?(DateTime.ParseExact(s, "yyyyMMdd_HHmmss", (IFormatProvider)null)) : new DateTime?();

    public int? TransactionTimeout => this.Get("TRT") is string s && !string.IsNullOrWhiteSpace(s) ? new int?(int.Parse(s)) : new int?();

    public IList<IContextProperty> Properties => (IList<IContextProperty>) null;

    public bool IsTransaction => !string.IsNullOrWhiteSpace(this.TransactionId);
}
