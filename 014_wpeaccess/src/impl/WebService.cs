using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Http;

namespace wpe.access.impl
{
    /// <summary>
    /// Wywołanie funkcji WebService WPE metodą POST (JSON) przez klienta http BELLAREN
    /// </summary>
    public class WebService
    {
        public const string MEDIA_TYPE_JSON = "application/json";

        private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
        private static readonly JsonSerializerOptions ReadOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        private readonly IHttpClient _httpClient;
        private readonly string _url;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="httpClient">Instancja http klienta dostarczona do usługi BELLAREN</param>
        /// <param name="url">Adres bazowy usługi WPE - WebService</param>
        protected WebService(IHttpClient httpClient, string url)
        {
            _httpClient = httpClient;
            _url = url;
        }

        /// <summary>
        /// Wywołanie funkcji serwisu metodą POST
        /// </summary>
        /// <param name="function">Funkcja (adres względny)</param>
        /// <param name="data">Dane wejściowe</param>
        /// <typeparam name="T">Odpowiedź</typeparam>
        /// <returns>Odpowiedź, null przy pustej treści odpowiedzi</returns>
        protected async Task<T> RequestAsync<T>(string function, object data)
        {
            string json = JsonSerializer.Serialize(data, WriteOptions);
            HttpClientRequest request = new HttpClientRequest { ContentType = MEDIA_TYPE_JSON, ContentValue = json };
            HttpClientResponse<string> response = await _httpClient.SendAndReceiveString(UrlCombine.Combine(_url, function), request, "POST");
            if (string.IsNullOrWhiteSpace(response.ContentValue))
            {
                return default(T);
            }
            return JsonSerializer.Deserialize<T>(response.ContentValue, ReadOptions);
        }
    }
}
