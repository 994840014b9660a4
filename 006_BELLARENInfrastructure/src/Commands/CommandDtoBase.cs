/*
 * Abstract root for command DTOs that implements ICommandDto and IAction and adds no members.
 */
namespace BELLAREN.Infrastructure.Commands
{
    public abstract class CommandDtoBase : ICommandDto, IAction
    {
        protected CommandDtoBase()
        {
        }
    }
}
