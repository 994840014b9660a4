namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Generuje identyfikator komendy.
    /// </summary>
    public interface ICommandIdentityGenerator
    {
        string Generate<T>();
    }
}
