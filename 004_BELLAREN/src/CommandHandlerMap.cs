/*
 * Command handler map whose members all come from SingleHandlerMap over ICommandDto.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;

internal class CommandHandlerMap : 
    SingleHandlerMap<ICommandDto>,
    ICommandHandlerMap,
    IHandlerMap<ICommandDto>,
    IHandlerRegister
{
}
