/*
 * Turns a logged transaction command back into a command object and dispatches it. InvokeAsync
 * resolves the stored type name, requires the type to implement ICommandDto, creates an instance
 * with its parameterless constructor, puts the log entry and command type into the context
 * provider taken from the container scope, and then sends the instance through the command
 * gateway.
 */
using BELLAREN.AppCommon.Transactions.Client.Commands;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Transactions;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELLAREN.AppCommon.Transactions.Client.Handlers
{
    public class InvokeTransactionCommandHandler : CommandHandler<InvokeTransactionCommandCommand>
    {
        private readonly IContainerScope _scope;
        private readonly ICommandGateway _commandGateway;

        public InvokeTransactionCommandHandler(IContainerScope scope, ICommandGateway commandGateway)
        {
            _scope = scope;
            _commandGateway = commandGateway;
        }

        public override async Task<object> InvokeAsync(InvokeTransactionCommandCommand input, Dictionary<string, string> properties)
        {
            var commandType = Type.GetType(input.Command.TransactionCommandFullType);

            // An unknown type name, or a type outside ICommandDto, ends the call with
            // TypeAccessException before anything is created or sent.
            if (commandType == null || !typeof(ICommandDto).IsAssignableFrom(commandType))
                throw new TypeAccessException();

            var dto = (ICommandDto)Activator.CreateInstance(commandType);

            if (dto != null)
            {
                var intputAccess = _scope.Resolve<IContextProvider>();

                // The context values are set before Send, so they are already in place while the
                // gateway handles the command.
                intputAccess.Set(new TransactionLogContextValues(input.Command, input.CommandType));

                await _commandGateway.Send(dto);
            }

            return null;
        }
    }
}
