/*
 * Handles a repositories invoke request by resolving each named repository type from the container
 * and then committing it or rolling it back. The work runs in the BeforeCommit callback of a newly
 * created database transaction, and that transaction is then committed, so the repository actions
 * happen before its commit. GetRepositoryAsync turns a type name into an
 * ITransactionalRepositoryProvider<T> and asks that provider for the repository.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.AppCommon.Transactions.Client.Commands;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.Data.Core;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Transactions;

namespace BELLAREN.AppCommon.Transactions.Client.Handlers;

public class InvokeTransactionRepositoriesHandler(IContainerScope scope, IDbTransactionFactory dbTransactionFactory) : CommandHandler<InvokeTransactionRepositoriesCommand>
{
    private readonly IContainerScope _scope = scope;
    private readonly IDbTransactionFactory _dbTransactionFactory = dbTransactionFactory;

    public override async Task<object> InvokeAsync(InvokeTransactionRepositoriesCommand input, Dictionary<string, string> properties)
    {
        await _dbTransactionFactory.Create()
            .BeforeCommit(async () =>
            {
                // Repositories are handled in list order, and an exception on one stops the ones
                // after it.
                foreach (var repositoryType in input.Repository.TransactionEntityFullType)
                {
                    var repository = await GetRepositoryAsync(repositoryType);
                    if (repository == null)
                        throw new NullReferenceException($"Cannot get repository of type {repositoryType}");

                    switch (input.CommandType)
                    {
                        case TransactionCommandTypes.Commit:
                            await repository.Commit();
                            break;

                        case TransactionCommandTypes.Rollback:
                            await repository.Rollback();
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            })
            .Commit();
        return null;
    }

    private Task<ITransactionalRepository> GetRepositoryAsync(string repositoryType)
    {
        // Type.GetType needs an assembly-qualified name unless the type lives in the calling
        // assembly or mscorlib.
        var type = Type.GetType(repositoryType) ?? throw new ArgumentException($"Cannot get type for {repositoryType}");
        var providerType = typeof(ITransactionalRepositoryProvider<>).MakeGenericType(type);

        // dynamic lets Get() be called on a provider whose generic type is known only at runtime.
        dynamic provider = _scope.Resolve(providerType);

        // A missing provider yields a null repository, which the caller reports as a
        // NullReferenceException.
        return provider == null ? Task.FromResult<ITransactionalRepository>(null) : provider.Get();
    }
}
