namespace BELLAREN.Core.Transactions
{
    /// <summary>
    /// A command that is sent to the given host instead of the one its service name resolves to.
    /// </summary>
    public interface ICommandHostOverride
    {
        string Host { get; }
    }
}
