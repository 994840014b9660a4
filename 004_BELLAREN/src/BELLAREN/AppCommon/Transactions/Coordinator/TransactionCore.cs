/*
 * Handles coordinator commands that act on the stored transaction named by the current context's
 * TransactionId, loaded through ITransactionStore. The register handlers append a command, message
 * or repositories log item to that transaction and throw TransactionException when it is missing
 * or the item is already logged. The expire and commit handlers set an intermediate state and
 * replay the transaction's log through ITransactionLogInvoker inside a new container scope. They
 * then set the final state only if the replay succeeded, delete the transaction from the store
 * either way, and rethrow any captured failure after the delete.
 */
using FastMember;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.AppCommon.Transactions.Coordinator.Commands;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using Nito.AsyncEx;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Transactions;

namespace BELLAREN.AppCommon.Transactions.Coordinator
{
    // Commands
    #region ExpireTransactionCommand

    class ExpireTransactionCommandHandler : CommandHandler<ExpireTransactionCommand>
    {
        private readonly IContext context;
        private readonly IContainerAccess container;
        /// <summary>
        /// Source of the transaction being acted on; the expire handler also deletes the entry
        /// through it when it finishes.
        /// </summary>
        private readonly ITransactionStore repository;

        #region Ctor
        public ExpireTransactionCommandHandler(IContext context, IContainerAccess container, ITransactionStore repository)
        {
            this.context = context;
            this.container = container;
            this.repository = repository;
        }

        #endregion

        #region Methods

        #region ICommandHandler Members
        /// <summary>
        /// Unlike commit, expire treats a missing transaction as a no-op and returns null instead
        /// of throwing. It also returns null when SetState refuses EXPIRING, and in both cases the
        /// store entry is left untouched because the delete is never reached.
        /// </summary>
        public override async Task<object> InvokeAsync(ExpireTransactionCommand cmd, Dictionary<string, string> args)
        {
            Transaction transaction = await repository.GetTransaction(context.TransactionId);

            if (transaction == null)
                return null;

            if (!transaction.SetState(TransactionState.EXPIRING))
                return null;

            // clone context from transaction log and replace for current
            Exception _exc = null;
            // Any failure from scope creation, resolution or log replay is caught rather than
            // propagated, so the delete after this block still runs before the error surfaces.
            try
            {
                IContainerScope scope;
                using (scope = container.Container.CreateScope())
                {
                    // The child scope's context is built from the stored transaction rather than
                    // the current request, so the replayed "ExpireTransaction.General" log runs
                    // with the transaction's own recorded values.
                    IContextValuesProvider transactionContext = new TransactionContextValues(transaction);

                    scope.Resolve<IContextProvider>().Set(transactionContext);

                    await scope.Resolve<ITransactionLogInvoker>().Send(transaction, "ExpireTransaction.General");
                }
                scope = null;

                // Reached only when Send completed without throwing; on failure the transaction
                // stays in EXPIRING when it is deleted.
                transaction.SetState(TransactionState.EXPIRED);
            }
            catch (Exception exc)
            {
                _exc = exc;
            }

            // The delete happens on both success and failure, so an expired transaction never
            // stays in the store after a replay attempt.
            await this.repository.Delete(context.TransactionId);

            if (_exc != null)
                ExceptionDispatchInfo.Capture(_exc).Throw();

            return null;
        }

        #endregion

        #endregion
    }

    #endregion
    #region CommitTransactionCommand

    class CommitTransactionCommandHandler : CommandHandler<CommitTransactionCommand>
    {
        private readonly IContext context;
        /// <summary>
        /// Supplies the current request's context values, which commit copies into its child scope.
        /// </summary>
        private readonly IContextProvider contextProvider;
        private readonly IContainerAccess container;
        private readonly ITransactionStore repository;

        #region Ctor

        public CommitTransactionCommandHandler(IContext context, IContextProvider contextProvider, IContainerAccess container, ITransactionStore repository)
        {
            this.context = context;
            this.contextProvider = contextProvider;
            this.container = container;
            this.repository = repository;
        }

        #endregion

        #region Methods

        #region ICommandHandler Members
        /// <summary>
        /// A missing transaction throws here. The result of SetState(COMMITTING) is ignored, so the
        /// replay proceeds even when that transition is refused.
        /// </summary>
        public override async Task<object> InvokeAsync(CommitTransactionCommand cmd, Dictionary<string, string> args)
        {
            Transaction transaction = await repository.GetTransaction(context.TransactionId);

            if (transaction == null)
                throw new TransactionException($"Transaction '{context.TransactionId}' not exists");

            transaction.SetState(TransactionState.COMMITTING);

            Exception _exc = null;
            try
            {
                IContainerScope scope;
                using (scope = container.Container.CreateScope())
                {
                    // Unlike expire, the child scope receives the caller's context from
                    // contextProvider, not values rebuilt from the transaction.
                    scope.Resolve<IContextProvider>().Set(contextProvider.Get());

                    await scope.Resolve<ITransactionLogInvoker>().Send(transaction, "CommitTransaction.General");
                }
                scope = null;

                // COMMITTED is set only if the "CommitTransaction.General" replay did not throw.
                transaction.SetState(TransactionState.COMMITTED);
            }
            catch (Exception exc)
            {
                _exc = exc;
            }

            // The transaction is removed whether or not the commit replay succeeded; any captured
            // error is rethrown only after this await finishes.
            await this.repository.Delete(context.TransactionId);

            if (_exc != null)
                ExceptionDispatchInfo.Capture(_exc).Throw();

            return null;
        }

        #endregion

        #endregion
    }

    #endregion
    #region RegisterTransactionCommand

    class RegisterTransactionCommandCommandHandler : CommandHandler<RegisterTransactionCommandCommand>
    {
        private readonly IContext context;
        private readonly ITransactionStore repository;

        #region Ctor

        public RegisterTransactionCommandCommandHandler(IContext context, ITransactionStore repository)
        {
            this.context = context;
            this.repository = repository;
        }

        #endregion

        #region Methods

        #region ICommandHandler Members
        /// <summary>
        /// Only appends to the in-memory transaction returned by the store; no save call is made
        /// here. AddLog returning false is reported as a duplicate log item.
        /// </summary>
        public override async Task<object> InvokeAsync(RegisterTransactionCommandCommand cmd, Dictionary<string, string> args)
        {
            Transaction transaction = await repository.GetTransaction(context.TransactionId);
            
            if (transaction == null)
                throw new TransactionException($"Transaction '{context.TransactionId}' not exists");

            if (!transaction.AddLog(cmd.Command))
                throw new TransactionException("Transaction log item exists in transaction already");

            return null;
        }

        #endregion

        #endregion
    }

    #endregion
    #region RegisterTransactionMessageCommand

    class RegisterTransactionMessageCommandHandler : CommandHandler<RegisterTransactionMessageCommand>
    {
        private readonly IContext context;
        private readonly ITransactionStore repository;

        #region Ctor

        public RegisterTransactionMessageCommandHandler(IContext context, ITransactionStore repository)
        {
            this.context = context;
            this.repository = repository;
        }

        #endregion

        #region Methods

        #region ICommandHandler Members
        public override async Task<object> InvokeAsync(RegisterTransactionMessageCommand cmd, Dictionary<string, string> args)
        {
            Transaction transaction = await repository.GetTransaction(context.TransactionId);

            if (transaction == null)
                throw new TransactionException($"Transaction '{context.TransactionId}' not exists");

            // Same duplicate rule as command registration, applied to the message carried by the
            // command.
            if (!transaction.AddLog(cmd.Message))
                throw new TransactionException("Transaction log item exists in transaction already");

            return null;
        }

        #endregion

        #endregion
    }

    #endregion
    #region RegisterTransactionRepositoriesCommand

    class RegisterTransactionRepositoriesCommandHandler : CommandHandler<RegisterTransactionRepositoriesCommand>
    {
        private readonly IClock clock;
        private readonly IContext context;
        private readonly IContextProvider contextProvider;
        private readonly ITransactionStore repository;
        /// <summary>
        /// Receives log items that could not be registered so they can be handled outside this
        /// request.
        /// </summary>
        private readonly ITransactionLogInvokeRepeater repeater;

        #region Ctor

        public RegisterTransactionRepositoriesCommandHandler(IClock clock, IContext context, ITransactionLogInvokeRepeater repeater, IContextProvider contextProvider, ITransactionStore repository)
        {
            this.clock = clock;
            this.context = context;
            this.contextProvider = contextProvider;
            this.repeater = repeater;
            this.repository = repository;
        }

        #endregion

        #region Methods

        #region ICommandHandler Members
        /// <summary>
        /// Both failure paths hand cmd.Command to the repeater before throwing, so the log item is
        /// not lost when the transaction is missing or already holds it.
        /// </summary>
        public override async Task<object> InvokeAsync(RegisterTransactionRepositoriesCommand cmd, Dictionary<string, string> args)
        {
            Transaction transaction = await repository.GetTransaction(context.TransactionId);

            if (transaction == null)
            {
                AddErrorTransactionLog(cmd.Command);

                throw new TransactionException($"Transaction '{context.TransactionId}' not exists");
            }

            if (!transaction.AddLog(cmd.Command))
            {
                AddErrorTransactionLog(cmd.Command);

                throw new TransactionException("Transaction log item exists in transaction already");
            }

            return null;
        }

        #endregion

        #region Helper methods

        private void AddErrorTransactionLog(RepositoriesTransactionLog log)
        {
            // The repeater gets a snapshot of the current context, not the stored transaction,
            // because in the missing case there is no stored transaction to pass.
            repeater.Add(log, new TransactionInfo(context, clock), "AddErrorTransactionLog");
        }

        /// <summary>
        /// Read-only ITransactionBase whose values are copied from the context once, in the
        /// constructor. TransactionDescription is always an empty string.
        /// </summary>
        private class TransactionInfo : ITransactionBase
        {
            private readonly string transaction_description = null;
            private readonly string transaction_id = null;
            private readonly string transaction_queue = null;
            private readonly DateTime transaction_date = DateTime.MinValue;
            private readonly int? transaction_timeout = null;
            private readonly string transaction_owner = null;

            public TransactionInfo(IContext context, IClock clock)
            {
                this.transaction_id = context.TransactionId;
                this.transaction_queue = context.TransactionQueue;
                // Falls back to the clock when the context carries no date. For example, a null
                // TransactionDate with clock.UtcNow at 10:00 UTC gives a TransactionDate of 10:00
                // UTC, never DateTime.MinValue.
                this.transaction_date = context.TransactionDate ?? clock.UtcNow;
                this.transaction_timeout = context.TransactionTimeout;
                this.transaction_owner = context.TransactionOwner;

                this.transaction_description = "";
            }

            #region ITransactionBase members

            public string TransactionDescription
            {
                get { return this.transaction_description; }
            }

            public string TransactionId
            {
                get { return this.transaction_id; }
            }

            public string TransactionQueue
            {
                get { return this.transaction_queue; }
            }

            public DateTime TransactionDate
            {
                get { return this.transaction_date; }
            }

            public int? TransactionTimeout
            {
                get { return this.transaction_timeout; }
            }

            public string TransactionOwner
            {
                get { return this.transaction_owner; }
            }

            #endregion
        }


        #endregion

        #endregion
    }

    #endregion
}
