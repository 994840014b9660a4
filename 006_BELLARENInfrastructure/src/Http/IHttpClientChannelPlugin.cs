using BELLAREN.Infrastructure.Commands;

namespace BELLAREN.Infrastructure.Http
{
    /// <summary>
    /// Opcjonalna zmiana żądania kanału HTTP przed wysłaniem komendy.
    /// </summary>
    public interface IHttpClientChannelPlugin
    {
        void BeforeSend(HttpClientRequest request, ICommandDto command);
    }
}
