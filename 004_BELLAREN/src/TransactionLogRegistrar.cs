/*
 * Turns commands, domain type lists and messages into transaction log registrations by building a
 * log with ITransactionLogBuilder and sending the matching Register command through the command
 * gateway. Null or empty input sends nothing. Only command registration checks the current
 * context.
 */
#region using

using BELLAREN.AppCommon.Transactions;
using BELLAREN.AppCommon.Transactions.Client;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.AppCommon.Transactions.Coordinator.Commands;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Messaging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#endregion

internal class TransactionLogRegistrar : ITransactionLog
{
   private readonly IContext           _context;
   private readonly ICommandGateway    _commandGateway;
   private readonly ITransactionLogBuilder _transactionLogBuilder;

   public TransactionLogRegistrar(IContext context, ICommandGateway commandGateway, ITransactionLogBuilder transactionLogBuilder)
   {
      _context                = context;
      _commandGateway         = commandGateway;
      _transactionLogBuilder  = transactionLogBuilder;
   }

   #region ITransactionLog Members

   public Task RegisterCommand(ICommandDto command)
   {
      if (command == null)
         return Task.CompletedTask;

      // Registers only with a non-blank transaction id and queue and a blank TransactionCommand.
      // For example, with id and queue set but TransactionCommand non-blank, the method returns
      // without sending anything.
      if(!string.IsNullOrWhiteSpace(_context.TransactionId) &&
         !string.IsNullOrWhiteSpace(_context.TransactionQueue) && 
         string.IsNullOrWhiteSpace(_context.TransactionCommand))
      {
         // Commands deriving from TransactionCommandBase, including the Register commands built
         // here, are sent unchanged. A registration is therefore never wrapped in another
         // registration.
         if (command is TransactionCommandBase)
            return _commandGateway.Send(command);

         return _commandGateway.Send(new
            RegisterTransactionCommandCommand
            {
               Command = _transactionLogBuilder.Build(command)
            }
            );
      }
      return Task.CompletedTask;
   }

   public Task RegisterDomain(IList<System.Type> type)
   {
      // Unlike RegisterCommand, this sends without checking the transaction context.
      if (type ==  null || !type.Any())
         return Task.CompletedTask;

      return _commandGateway.Send(new
         RegisterTransactionRepositoriesCommand
         {
            Command = _transactionLogBuilder.Build(type)
         }
      );
   }

   public Task RegisterMessage(IMessage message)
   {
      // Also sends without checking the transaction context; only a null message is skipped.
      if(message == null)
         return Task.CompletedTask;

      return _commandGateway.Send(new
         RegisterTransactionMessageCommand
         {
            Message = _transactionLogBuilder.Build(message)
         }
      );
   }
   #endregion
}
