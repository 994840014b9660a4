/*
 * Two startup modules, both with Order -20, register the transaction services in the container.
 * The client module adds the controller, log, retry policy, interceptor and the handlers that
 * invoke transactions, and at start passes the policy to CommandRetryPolicyStartup. The
 * coordinator module adds the in-memory store, the log invoker and repeater, and the handlers for
 * begin, commit, rollback, registration and expiry. It also adds DefaultTransactionsExpiration as
 * a startup module, whose loop sends the commands handled by ExpireTransactionCommandHandler.
 */
using System.Threading.Tasks;
using BELLAREN.AppCommon.Transactions.Client;
using BELLAREN.AppCommon.Transactions.Client.Handlers;
using BELLAREN.AppCommon.Transactions.Coordinator;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.CommandGateway.Interceptors;
using BELLAREN.Infrastructure.IoC;

internal class TransactionsStartupModule: StartupModuleBase
{
    public override string Name => nameof(TransactionsStartupModule);
    public override int? Order => -20;

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<TransactionController>().As<BELLAREN.Infrastructure.Transactions.ITransactionController>().Scoped();
        builder.Register<TransactionLogRegistrar>().As<BELLAREN.AppCommon.Transactions.ITransactionLog>().Scoped();
        builder.Register<TransactionLogBuilder>().As<BELLAREN.AppCommon.Transactions.Client.ITransactionLogBuilder>().Scoped();
        // Registered as a singleton, so the instance passed to CommandRetryPolicyStartup at start is the
        // same one the container hands out.
        builder.Register<TransactionCommandPolicy>().As<ICommandRetryPolicy>().Singleton();
        builder.Register<TransactionIdGenerator>().As<ITextNormalizer>().Singleton();
        builder.Register<TransactionCommandInterceptor>().As<BELLAREN.Infrastructure.CommandGateway.Interceptors.ICommandGatewayInterceptor>().Singleton();

        builder.RegisterCommandHandler<InvokeTransactionCommandHandler>();
        builder.RegisterCommandHandler<InvokeTransactionMessageHandler>();
        builder.RegisterCommandHandler<InvokeTransactionRepositoriesHandler>();
    }

    public override Task StartAsync(IStartupContext context)
    {
        // Resolved only at start, after Configure has registered the policy.
        CommandRetryPolicyStartup.Initialize(context.Container.Resolve<ICommandRetryPolicy>());
        return Task.CompletedTask;
    }
}

internal class CoordinatorStartupModule: StartupModuleBase
{
    public override string Name => nameof(CoordinatorStartupModule);
    public override int? Order => -20;

    public override void Configure(IRegistrationBuilder builder)
    {
        // A singleton, so every scope, including the one the expiration loop creates per
        // transaction, sees the same dictionary of transactions.
        builder.Register<InMemoryTransactionStore>().As<ITransactionStore>().Singleton();
        builder.Register<TransactionLogInvoker>().As<ITransactionLogInvoker>().Scoped();
        builder.Register<TransactionLogRepeater>().As<ITransactionLogInvokeRepeater>().Singleton();
        
        builder.RegisterCommandHandler<BeginTransactionHandler>();
        builder.RegisterCommandHandler<CommitTransactionCommandHandler>();
        builder.RegisterCommandHandler<RollbackTransactionHandler>();
        builder.RegisterCommandHandler<RegisterTransactionCommandCommandHandler>();
        builder.RegisterCommandHandler<RegisterTransactionMessageCommandHandler>();
        builder.RegisterCommandHandler<RegisterTransactionRepositoriesCommandHandler>();
        // Handles the ExpireTransactionCommand that DefaultTransactionsExpiration sends for each
        // overdue transaction.
        builder.RegisterCommandHandler<ExpireTransactionCommandHandler>();
    }

    public override Task RegisterAsync(ISetupRoot context)
    {
        // The expiration module exists only when this coordinator module is registered, and its
        // interval setting then decides whether its loop starts.
        context.AddStartupModule<DefaultTransactionsExpiration>();
        return Task.CompletedTask;
    }
}
