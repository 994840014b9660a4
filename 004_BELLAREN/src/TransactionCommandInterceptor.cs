/*
 * Runs before the command gateway sends a command. When the scope's context is inside a
 * transaction and the injected policy flags the command as transactional, it registers the command
 * with the scope's ITransactionLog. Otherwise it returns a completed task and adds nothing.
 */
#region using

using System.Threading.Tasks;
using BELLAREN.AppCommon.Transactions;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.CommandGateway.Interceptors;
using BELLAREN.Infrastructure.CommandGateway.ServiceChannels;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;

#endregion

internal class TransactionCommandInterceptor: ICommandGatewayInterceptor
{
   private readonly ICommandRetryPolicy _commandTypeMap;

   public TransactionCommandInterceptor(ICommandRetryPolicy commandTypeMap)
   {
      _commandTypeMap = commandTypeMap;
   }

   #region ICommandGatewayInterceptor Members

   public Task PreSend(IContainerScope scope, IServiceChannel serviceChannel, ICommandDto cmd)
   {
      var context = scope.Resolve<IContext>();
      // Both checks must pass. For example, a flagged command sent outside a transaction is not
      // registered.
      if (context.IsTransaction && _commandTypeMap.IsTransaction(cmd))
         return scope.Resolve<ITransactionLog>().RegisterCommand(cmd);
      return Task.CompletedTask;
   }
   #endregion
}
