namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Marker of an action (a command, a query or an event).
    /// </summary>
    public interface IAction
    {
    }
}
