/*
 * Supplies the fixed name "transactions" through ICommandsServiceName.
 */
using BELLAREN.Infrastructure;

namespace BELLAREN.AppCommon.Transactions.Client.Commands;

public class TransactionsServiceName : ICommandsServiceName
{
    /// <inheritdoc/>
    public string Name => "transactions";
}
