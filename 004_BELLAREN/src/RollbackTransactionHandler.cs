/*
 * Rolls back the transaction named by the current context. It loads the transaction from the
 * store, marks it ROLLBACKING and, inside a child container scope that carries the caller's
 * context, sends it through ITransactionLogInvoker. On success it marks the transaction
 * ROLLBACKED. The store entry is deleted whether or not the send fails, and any failure is
 * rethrown only after that deletion.
 */
#region using

using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using BELLAREN.AppCommon.Transactions.Coordinator;
using BELLAREN.AppCommon.Transactions.Coordinator.Commands;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;

#endregion

/// <summary>
/// Handles command <see cref="RollbackTransactionCommand"/>. Delegates transaction command log to remote transaction
/// coordinator. Report unexpected transaction state.
/// </summary>
internal class RollbackTransactionHandler : CommandHandler<RollbackTransactionCommand>
{
   private readonly IContext           _context;
   private readonly IContextProvider   _contextProvider;
   private readonly IContainerAccess   _containerAccess;
   private readonly ITransactionStore  _transactionStore;

   public RollbackTransactionHandler(IContext context, IContextProvider contextProvider, IContainerAccess containerAccess, ITransactionStore transactionStore)
   {
      _context                = context;
      _contextProvider        = contextProvider;
      _containerAccess        = containerAccess;
      _transactionStore       = transactionStore;
   }

   public override async Task<object> InvokeAsync(RollbackTransactionCommand command, Dictionary<string, string> envelopeAttributes)
   {
      var transaction = await _transactionStore.GetWithCommandsInProgressOrFail(_context.TransactionId);

      // If this throws, nothing is deleted from the store, because deletion happens only after
      // this point.
      if (transaction == null)
         throw new System.Transactions.TransactionException(TransactionMessages.NotExists());

      transaction.SetState(TransactionState.ROLLBACKING);

      Exception? exception = null;
      try
      {
         using (var scope = _containerAccess.Container.CreateScope())
         {
            // Copies the caller's context into the new scope so that services resolved there see
            // the same transaction and identity values.
            scope.Resolve<IContextProvider>().Set(_contextProvider.Get());
            await scope.Resolve<ITransactionLogInvoker>().Send(transaction, StringTable.GetString(31765));
         }
         transaction.SetState(TransactionState.ROLLBACKED);
      }
      catch (Exception ex)
      {
         exception = ex;
      }

      // Runs after both success and failure. A failed rollback therefore leaves the transaction in
      // ROLLBACKING state and still removes it.
      await _transactionStore.Delete(_context.TransactionId);

      // ExceptionDispatchInfo rethrows the original exception with its original stack trace,
      // rather than starting a new trace here.
      if (exception != null)
         ExceptionDispatchInfo.Capture(exception).Throw();

      return null!;
   }
}
