/*
 * Defines a transactional command exposed at an HTTP route that carries an entity Id, and its
 * handler. The handler opens a transaction, sends an insert command and then an update command for
 * the same Id through the command gateway, and commits. The insert must be sent first because the
 * update handler loads the entity by that Id before changing it.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.OpenApi;
using BELLAREN.Infrastructure.Transactions;
using System.Runtime.Serialization;

namespace BellarenTestRole
{
    [DataContract]
    [TransactionCommand]
    [HttpCommand("/test-command3")]
    [OpenApiTags("test")]
    public class CreateAndModifyTestEntityCommand : CommandDtoBase
    {
        [DataMember] public string? Id { get; set; }
    }

    public class CreateAndModifyTestEntityHandler : CommandHandler<CreateAndModifyTestEntityCommand>
    {
        private readonly ITransactionController _transactionController;
        private readonly ICommandGateway _commandGateway;

        public CreateAndModifyTestEntityHandler(ITransactionController transactionController, ICommandGateway commandGateway)
        {
            _transactionController = transactionController;
            _commandGateway = commandGateway;
        }

        public override async Task<object> InvokeAsync(CreateAndModifyTestEntityCommand input, Dictionary<string, string>? properties)
        {
            using (ITransaction transaction = await _transactionController.Begin())
            {
                var id = input.Id;

                await _commandGateway.Send(new InsertTestEntityToDatabaseCommand() { Id = id });
                await _commandGateway.Send(new UpdateTestEntityToDatabaseCommand() { Atr1 = Guid.NewGuid().ToString(), Id = id });

                // Commit is reached only when both sends return; if either throws, it is skipped
                // and the using block still disposes the transaction.
                await transaction.Commit();
            }

            // Nothing is produced, so an empty object is returned as the command result.
            return new object();
        }
    }
}
