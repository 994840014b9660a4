using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Messaging;

namespace BELLAREN.AppCommon.Transactions
{
    /// <summary>
    /// Registers the work of the current transaction (commands, touched domains, messages) with the
    /// transaction coordinator.
    /// </summary>
    public interface ITransactionLog
    {
        Task RegisterCommand(ICommandDto command);

        Task RegisterDomain(IList<Type> type);

        Task RegisterMessage(IMessage message);
    }
}
