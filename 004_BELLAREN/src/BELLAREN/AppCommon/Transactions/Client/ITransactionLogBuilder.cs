/*
 * Builds transaction log objects from three kinds of source: a command, a list of domain types for
 * repositories, or a message. Each overload returns its own log type, so callers pick the log kind
 * by what they pass in.
 */
using System;
using System.Collections.Generic;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.AppCommon.Transactions.Common;

namespace BELLAREN.AppCommon.Transactions.Client
{
    public interface ITransactionLogBuilder
    {
        CommandTransactionLog Build(
            ICommandDto command);
        RepositoriesTransactionLog Build(IList<Type> domains);
        MessageTransactionLog Build(
            IMessage message);
    }
}
