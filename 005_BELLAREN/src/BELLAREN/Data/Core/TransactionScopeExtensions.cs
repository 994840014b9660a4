/*
 * Lets a container scope start a data transaction by resolving the registered
 * IDbTransactionFactory from that scope and calling its Create method.
 */
using BELLAREN.Data.Core;
using BELLAREN.Data.Transaction;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Data.Core
{
    public static class TransactionScopeExtensions
    {
        public static IDbTransaction CreateDataTransaction(this IContainerScope scope)
        {
            var transactionFactory = scope.Resolve<IDbTransactionFactory>();
            return transactionFactory.Create();
        }
    }
}
