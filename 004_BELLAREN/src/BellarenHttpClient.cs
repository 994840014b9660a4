/*
 * Wraps an HttpClient so callers can send a request and get back the status, headers and body as
 * bytes, a stream or a string. Each public send method goes through the private Send. It checks
 * its arguments, builds the message, runs optional pre- and post-request interceptors around
 * SendAsync and turns any non-success status into an exception. Otherwise it hands the response to
 * a handler, which copies the status and headers and then reads the body. The wrapped HttpClient
 * is owned here and disposed with this object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Http;
using BELLAREN.Infrastructure.HttpClient;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;

#nullable enable

internal class BellarenHttpClient : IHttpClient
{
	/// <summary>
	/// Set only by the three-argument constructor; interceptors run only when both this and
	/// _interceptors are non-null.
	/// </summary>
	private readonly IContainerScope? _containerScope;
	private readonly HttpClient _client;
	private readonly IHttpRequestInterceptors? _interceptors;
	private bool _disposed;
	private static readonly ILogger Logger = LogManager.Get(nameof(BellarenHttpClient));

	/// <summary>
	/// Chains to the one-argument constructor first, so the null check on client always runs.
	/// </summary>
	public BellarenHttpClient(IContainerScope scope, IHttpRequestInterceptors interceptors, HttpClient client) : this(client)
	{
		this._containerScope = scope;
		this._interceptors = interceptors;
	}

	public BellarenHttpClient(HttpClient client)
	{
		this._client = client ?? throw new ArgumentNullException(nameof(client));
	}

	public async Task Send(string url, HttpClientRequest request, string method = "POST")
	{
		await this.Send(url, method, request).ConfigureAwait(false);
	}

	public async Task<HttpClientResponse<byte[]>> SendAndReceiveBytes(string url, HttpClientRequest request, string method = "POST")
	{
		HttpClientResponse<byte[]> response = new HttpClientResponse<byte[]>();
		// This handler runs only for success statuses, because Send throws before reaching it
		// otherwise.
		await this.Send(url, method, request, async res =>
		{
			HandleResponse(res, response);
			response.ContentValue = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
		}).ConfigureAwait(false);
		return response;
	}

	public async Task<HttpClientResponse<Stream>> SendAndReceiveStream(string url, HttpClientRequest request, string method = "POST")
	{
		HttpClientResponse<Stream> response = new HttpClientResponse<Stream>();
		await this.Send(url, method, request, async res =>
		{
			HandleResponse(res, response);
			response.ContentValue = await res.Content.ReadAsStreamAsync().ConfigureAwait(false);
		}).ConfigureAwait(false);
		return response;
	}

	public async Task<HttpClientResponse<string>> SendAndReceiveString(string url, HttpClientRequest request, string method = "POST")
	{
		HttpClientResponse<string> response = new HttpClientResponse<string>();
		async Task Handler(HttpResponseMessage res)
		{
			HandleResponse(res, response);
			response.ContentValue = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
		}

		await this.Send(url, method, request, Handler).ConfigureAwait(false);

		return response;
	}

	protected virtual void Dispose(bool disposing)
	{
		// A second Dispose call, or a call with disposing false, does nothing, so the client is
		// disposed at most once.
		if (this._disposed || !disposing)
		{
			return;
		}

		this._disposed = true;
		this._client.Dispose();
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	private async Task Send(string url, string method, HttpClientRequest request, Func<HttpResponseMessage, Task>? interceptor = null)
	{
		// An empty url is rejected the same way as null, with ArgumentNullException.
		if (string.IsNullOrEmpty(url))
		{
			throw new ArgumentNullException(nameof(url));
		}

		if (request == null)
		{
			throw new ArgumentNullException(nameof(request));
		}

		using HttpRequestMessage requestMessage = BuildRequestMessage(url, method, request);
		// The message is already built here, so changes PreRequest makes to request do not reach
		// this send.
		if (this._interceptors != null && this._containerScope != null)
		{
			await this._interceptors.PreRequest(this._containerScope, url, method, request).ConfigureAwait(false);
		}

		HttpResponseMessage response = await this._client.SendAsync(requestMessage).ConfigureAwait(false);
		// PostRequest runs before the status check, so it also runs for error responses, but not
		// when SendAsync throws.
		if (this._interceptors != null && this._containerScope != null)
		{
			await this._interceptors.PostRequest(this._containerScope, url, method, request).ConfigureAwait(false);
		}

		if (!response.IsSuccessStatusCode)
		{
			// The error body is read as text for the exception whatever its media type.
			string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
			throw HandleServiceError(content, response);
		}

		if (interceptor != null)
		{
			await interceptor(response).ConfigureAwait(false);
		}
	}

	private static HttpClientErrorStatusException HandleServiceError(string content, HttpResponseMessage response)
	{
		// Content headers go in first, and response headers then overwrite any same key, so a key
		// in both keeps the response-header value.
		Dictionary<string, IEnumerable<string>> headers =
			(response.Content?.Headers?
			 .ToDictionary(x => x.Key, x => x.Value)) ?? new Dictionary<string, IEnumerable<string>>();
		foreach (KeyValuePair<string, IEnumerable<string>> kv in response.Headers)
		{
			headers[kv.Key] = kv.Value;
		}

		return new HttpClientErrorStatusException(response.StatusCode, headers, content);
	}

	private static HttpRequestMessage BuildRequestMessage(string path, string method, HttpClientRequest request)
	{
		HttpRequestMessage requestMessage = new HttpRequestMessage(new HttpMethod(method), path);

		if (request.Headers != null)
		{
			foreach (HttpClientHeader header in request.Headers)
			{
				// HttpRequestHeaders.Add rejects content headers such as Content-Type, which are
				// set through ContentType in BuildContent instead.
				requestMessage.Headers.Add(header.Key, header.Value);
			}
		}

		HttpContent? content = BuildContent(request);
		requestMessage.Content = content;
		return requestMessage;
	}

	private static HttpContent? BuildContent(HttpClientRequest request)
	{
		// A null value sends the message with no body.
		if (request.ContentValue == null)
		{
			return null;
		}

		if (request.ContentValue is string textStr)
		{
			// Only string content is supported; it is encoded as UTF-8 with the request's
			// ContentType as media type.
			return new StringContent(textStr, Encoding.UTF8, request.ContentType);
		}

		// Any other value type, such as a byte array, throws here before anything is sent.
		throw new InvalidDataException($"Content value type {request.ContentValue.GetType()} not supported");
	}

	private static void HandleResponse<T>(HttpResponseMessage res, HttpClientResponse<T> response)
	{
		response.ResponseCode = res.StatusCode;

		response.Headers = new List<HttpClientHeader>();
		
		// Response headers are added first, so in the next loop a content header is skipped when a
		// response header has exactly the same key.
		foreach (KeyValuePair<string, IEnumerable<string>> rh in res.Headers)
		{
			response.Headers.Add(new HttpClientHeader(rh.Key, rh.Value));
		}

		// - we must append content headers that are missing, like Content-Length or Content-Encoding
		foreach (KeyValuePair<string, IEnumerable<string>> ch in res.Content.Headers.Where(x => response.Headers.All(y => y.Key != x.Key)))
		{
			response.Headers.Add(new HttpClientHeader(ch.Key, ch.Value));
		}
	}
}
