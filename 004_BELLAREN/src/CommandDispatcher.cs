/*
 * Sends a command DTO to the handler type registered for it, resolved from the shared container
 * scope, and wraps the call in interceptor hooks, transaction handling and optional tracing.
 * Handle looks up the handler type, runs the pre-handle hook, gives the handler the scope, and
 * then DoHandle picks one of three paths: an explicit commit or rollback requested by the context,
 * an automatic transaction, or a plain call. The automatic and plain paths both reach the
 * handler's InvokeAsync through DoHandleImpl and DoInvoke. The post-handle hook may replace the
 * result. A missing map entry, or a type that does not resolve to a handler, only logs a warning
 * and yields null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;
using BELLAREN;
using BELLAREN.AppCommon;
using BELLAREN.AppCommon.Commands;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Tracing;
using BELLAREN.Infrastructure.Transactions;
using BELLAREN.Core.Commands.Interceptors;
using BELLAREN.Data.Consts;

internal class CommandDispatcher : ICommandDispatcher {
  private static readonly ILogger logger = LogManager.Get("CommandDispatcher");
  private readonly IContainerScope scope;
  private readonly ICommandHandlerMap commandHandlerMap;
  private readonly ITransactionController transactionController;
  private readonly ICommandRetryPolicy commandRetryPolicy;
  private readonly ICommandHandlerInterceptors commandHandlerInterceptors;

  public CommandDispatcher(
    IContainerScope scope,
    ICommandHandlerMap commandHandlerMap,
    ITransactionController transactionController,
    ICommandRetryPolicy commandRetryPolicy,
    ICommandHandlerInterceptors commandHandlerInterceptors
  ) {
    this.scope = scope;
    this.commandHandlerMap = commandHandlerMap;
    this.transactionController = transactionController;
    this.commandRetryPolicy = commandRetryPolicy;
    this.commandHandlerInterceptors = commandHandlerInterceptors;
  }

  public async Task<object> Handle(ICommandDto commandDto, Dictionary<string, string> headers) {
    if (commandDto == null) {
      throw new ArgumentNullException(nameof(commandDto));
    }

    Type commandHandlerType = commandHandlerMap.Get(commandDto);
    if (commandHandlerType != null) {
      await PreHandle(commandDto);

      // PreHandle has already run at this point, so a type that resolves to something other than
      // an ICommandHandlerBase gets the pre-hook but never the post-hook, and falls through to the
      // warning.
      if (scope.Resolve(commandHandlerType) is ICommandHandlerBase commandHandler) {
        SetScope(commandHandler);

        object result = await DoHandle(
          commandDto,
          headers,
          commandHandlerType,
          commandHandler
        );

        return await PostHandle(commandDto, result);
      }

      logger.Warn(Strings.CommandHandlerNotRegisteredErrorMessage, commandHandlerType.Name);
    } else {
      logger.Warn(Strings.CommandHandlerNotFoundErrorMessage, commandDto.GetType().Name);
    }

    // For Task<object> this completes with a null result.
    return default;
  }

  private void SetScope(ICommandHandlerBase commandHandler) {
    // Only handlers that implement IScope receive the dispatcher's scope.
    if (commandHandler is IScope s) {
      s.Scope = scope;
    }
  }

  private Task PreHandle(ICommandDto commandDto) {
    // With no interceptors configured, the pre-hook is a no-op and PostHandle passes the result
    // through unchanged.
    return commandHandlerInterceptors == null
      ? Task.CompletedTask
      : commandHandlerInterceptors.PreHandle(scope, commandDto);
  }

  private Task<object> PostHandle(ICommandDto commandDto, object result) {
    return commandHandlerInterceptors == null
      ? Task.FromResult(result)
      : commandHandlerInterceptors.PostHandle(scope, commandDto, result);
  }

  private Task<object> DoHandle(ICommandDto commandDto, Dictionary<string, string> headers, Type commandHandlerType, ICommandHandlerBase commandHandler) {
    // Commit and Rollback skip the interceptors' Handle, tracing and any new transaction, and call
    // CommitAsync or RollbackAsync instead of InvokeAsync. Any other value, including null,
    // matches no case and falls through.
    string transactionCommand = scope.Resolve<IContext>().TransactionCommand;

    switch (transactionCommand) {
      case TransactionCommands.Commit:
        return DoCommandHandlerCommit(commandDto, headers, commandHandler);
      case TransactionCommands.Rollback:
        return DoCommandHandlerRollback(commandDto, headers, commandHandler);
    }

    // When IsAutoTransaction returns true, the handler runs inside a transaction from DoTransaction.
    // Otherwise it runs directly with no transaction.
    return commandRetryPolicy.IsAutoTransaction(commandDto)
      ? DoTransaction(commandDto, headers, commandHandlerType, commandHandler)
      : DoHandleImpl(commandDto, headers, commandHandlerType, commandHandler);
  }

  private Task<object> DoCommandHandlerCommit(ICommandDto commandDto, Dictionary<string, string> headers, ICommandHandlerBase commandHandler) {
    DropTransaction();
    return commandHandler.CommitAsync(commandDto, headers);
  }

  private Task<object> DoCommandHandlerRollback(ICommandDto commandDto, Dictionary<string, string> headers, ICommandHandlerBase commandHandler) {
    DropTransaction();
    return commandHandler.RollbackAsync(commandDto, headers);
  }

  private void DropTransaction() {
    // If the resolved provider does not implement IContextValuesProviderAccess, the transaction
    // entry is left as it is.
    var contextValuesProviderAccess = scope.Resolve<IContextValuesProvider>() as IContextValuesProviderAccess;
    contextValuesProviderAccess?.SetValue(ContextKeys.Transaction, null);
  }

  private async Task<object> DoTransaction(ICommandDto commandDto, Dictionary<string, string> headers, Type commandHandlerType, ICommandHandlerBase commandHandler) {
    // The isolation level comes from the DTO's type and the delay from the retry policy. Begin is
    // awaited outside the try, so a failure to begin propagates with no rollback.
    ITransaction transaction = await transactionController.Begin(commandDto.GetType().GetTransactionLevel(), commandRetryPolicy.GetRetryDelay(commandDto));

    try {
      object result = await DoHandleImpl(commandDto, headers, commandHandlerType, commandHandler);

      await transaction.Commit();

      return result;
    } catch (Exception exception) {
      // An exception from the handler or from Commit triggers Rollback. The original exception is
      // then rethrown with its stack trace kept, unless Rollback throws first.
      await transaction.Rollback();

      ExceptionDispatchInfo.Capture(exception).Throw();
    }

    // Never reached, because Throw always throws. It exists only so that every path returns a
    // value.
    return null;
  }

  private Task<object> DoHandleImpl(ICommandDto commandDto, Dictionary<string, string> headers, Type commandHandlerType, ICommandHandlerBase commandHandler) {
    // Interceptors receive DoInvoke as a delegate and decide when, or whether, the handler is
    // called.
    return commandHandlerInterceptors == null
      ? DoInvoke(commandDto, headers, commandHandlerType, commandHandler)
      : commandHandlerInterceptors.Handle(scope, commandDto, () => DoInvoke(commandDto, headers, commandHandlerType, commandHandler));
  }

  private static async Task<object> DoInvoke(ICommandDto commandDto, Dictionary<string, string> headers, Type commandHandlerType, ICommandHandlerBase commandHandler) {
    ITracer tracer = TraceManager.Get(commandHandlerType);

    // With tracing disabled, the handler runs with no span.
    if (!tracer.Enabled) {
      return await (Task<object>)commandHandler.InvokeAsync(commandDto, headers);
    }

    using ISpan span = tracer.StartSpan(TracingDefaults.Span.Command(commandHandlerType));

    try {
      return await (Task<object>)commandHandler.InvokeAsync(commandDto, headers);
    } catch (Exception exception) {
      // The exception is recorded on the span and rethrown unchanged. The finally block ends the
      // span on both the success path and the failure path.
      span?.RecordException(exception, true);
      throw;
    } finally {
      span?.End();
    }
  }
}
