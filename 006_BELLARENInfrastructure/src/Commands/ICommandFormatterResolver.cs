namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Podaje formater zarejestrowany dla komendy albo null.
    /// </summary>
    public interface ICommandFormatterResolver
    {
        ICommandFormatter ResolveFormatter(ICommandDto command);
    }
}
