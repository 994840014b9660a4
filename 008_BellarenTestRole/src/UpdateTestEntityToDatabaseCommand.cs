/*
 * Defines the transactional update command, exposed at an HTTP route with OpenAPI metadata, and
 * its handler. The handler gets the repository and loads the entity. In a database transaction's
 * before-commit callback it overwrites Atr1 and calls Update, and then the transaction is
 * committed. Only Atr1 is changed; every other column keeps its stored value.
 */
using BELLAREN.Data.Core;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.OpenApi;
using BELLAREN.Infrastructure.Transactions;
using BellarenTestRole.NhRepo;
using System.Runtime.Serialization;

namespace BellarenTestRole
{
    [DataContract]
    [TransactionCommand]
    [HttpCommand("/test-command")]
    [OpenApiCommand("TestCommand", "TestCommand Summary", "Test GROUP")]
    public class UpdateTestEntityToDatabaseCommand : CommandDtoBase
    {
        [DataMember]
        [OpenApiProperty("Nazwa Prop1", "Opis Prop1")]
        public string? Atr1 { get; set; }

        [DataMember] public string? Id { get; set; }
    }

    public class UpdateTestEntityToDatabaseHandler : CommandHandler<UpdateTestEntityToDatabaseCommand>
    {
        private readonly IContainerScope _scope;
        private readonly ITransactionController _transactionController;
        private readonly IRepositoryProvider<ITestEntityCommandRepository> _testEntityCommandRepositoryProvider;
        private readonly IDbTransactionFactory _dbTransactionFactory;

        public UpdateTestEntityToDatabaseHandler(IContainerScope scope, ITransactionController transactionController,
            IRepositoryProvider<ITestEntityCommandRepository> testEntityCommandRepositoryProvider,
            IDbTransactionFactory dbTransactionFactory)
        {
            _scope = scope;
            _transactionController = transactionController;
            _testEntityCommandRepositoryProvider = testEntityCommandRepositoryProvider;
            _dbTransactionFactory = dbTransactionFactory;
        }

        public override async Task<object> InvokeAsync(UpdateTestEntityToDatabaseCommand input, Dictionary<string, string>? properties)
        {
            var testEntityCommandRepository = await _testEntityCommandRepositoryProvider.Get();
            // The lookup key is input.Id, the Id the insert handler stores.
            var ent = await testEntityCommandRepository.GetById(input.Id);
            // The entity is loaded outside the callback, and the callback captures it along with
            // the repository.
            await _dbTransactionFactory.Create().BeforeCommit(async () =>
            {
                // A null Atr1 in the input sets the column to null, which the mapping allows
                // because Atr1 is Nullable.
                ent.Atr1 = input.Atr1;
                await testEntityCommandRepository.Update(ent);
            }).Commit();

            // The null-forgiving operator only silences the nullable warning; the command result
            // is null.
            return null!;
        }
    }
}
