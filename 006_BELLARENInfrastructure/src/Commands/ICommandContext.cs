/*
 * Extends IContext with a command identifier.
 */
namespace BELLAREN.Infrastructure.Commands
{
    public interface ICommandContext : IContext
    {
        string CommandId { get; }
    }
}
