namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Buduje adres URL komendy wysyłanej przez HTTP.
    /// </summary>
    public interface IHttpCommandUrlBuilder
    {
        string BuildUrl(string host, ICommandDto command);
    }
}
