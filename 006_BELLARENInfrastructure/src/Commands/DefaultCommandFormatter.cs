namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Formater używany, gdy dla komendy nie zarejestrowano innego.
    /// </summary>
    public interface DefaultCommandFormatter : ICommandFormatter
    {
    }
}
