namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Marker of a command or query message.
    /// </summary>
    public interface ICommandDto : IAction
    {
    }
}
