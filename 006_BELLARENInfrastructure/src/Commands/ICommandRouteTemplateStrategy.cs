namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Wypełnia szablon ścieżki wartościami komendy.
    /// </summary>
    public interface ICommandRouteTemplateStrategy
    {
        string Render(string template, ICommandDto command);
    }
}
