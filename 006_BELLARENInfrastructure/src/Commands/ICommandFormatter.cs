namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Formater komendy dla kanału (znacznik).
    /// </summary>
    public interface ICommandFormatter
    {
    }
}
