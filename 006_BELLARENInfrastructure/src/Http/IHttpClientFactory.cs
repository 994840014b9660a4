namespace BELLAREN.Infrastructure.Http
{
    /// <summary>
    /// Dostarcza klienta HTTP.
    /// </summary>
    public interface IHttpClientFactory
    {
        IHttpClient Get();
    }
}
