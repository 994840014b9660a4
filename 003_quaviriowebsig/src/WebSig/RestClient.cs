/*
 * Sends JSON POST requests to a service at a base URL and maps each JSON reply onto a requested
 * type. Every call serializes the data without its null properties and writes the first 100
 * characters to the console. It then posts to the function path relative to the base address and
 * throws on a non-success status. Finally it deserializes the body with case-insensitive property
 * names.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System;

namespace quavirio.websig.WebSig
{
  /// <summary>
  /// Wrap JSON service in REST
  /// </summary>
  public class RestClient
  {
    public const string MEDIA_TYPE_JSON = "application/json";

    private HttpClient client;

    /// <summary>
    /// RestCLient
    /// </summary>
    /// <param name="url">Base url of the service</param>
    public RestClient(string url)
    {
      client = new HttpClient();
      // A null url becomes the empty string, which the Uri constructor rejects with
      // UriFormatException.
      client.BaseAddress = new Uri(url ?? "");
    }

    /// <summary>
    /// wywołanie funkcji serwisu metodą POST
    /// </summary>
    /// <param name="function">Funkcja</param>
    /// <param name="data">Dane</param>
    /// <typeparam name="T">Odpowiedź</typeparam>
    /// <returns>Odpowiedź</returns>
    public async Task<T?> RequestAsync<T>(string function, object? data)
    {
      var request = new HttpRequestMessage();
      string json = JsonSerializer.Serialize(data, new JsonSerializerOptions { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, });
      request.Content = new StringContent(json, Encoding.Default, MEDIA_TYPE_JSON);
      request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(MEDIA_TYPE_JSON));

      request.Method = HttpMethod.Post;
      Console.Out.WriteLine("Request prepared : " + (json.Length > 100 ? json.Substring(0, 100) : json));

      // The function is resolved against BaseAddress: with a base ending in "/api/", the function
      // "sign" goes to "/api/sign", but without the trailing slash it would replace "api".
      var response = await client.PostAsync(function ?? "", request.Content);
      // Any non-2xx status throws HttpRequestException before the body is read.
      response.EnsureSuccessStatusCode();
      var respons_json = await response.Content.ReadAsStringAsync();
      // A body that is literally null JSON gives a null result, which is why the return type is
      // nullable.
      return JsonSerializer.Deserialize<T>(respons_json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
  }
}
