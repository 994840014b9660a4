/*
 * Sends commands over HTTP. For each command it resolves the service name, looks up that service's
 * HTTP base URL through service discovery and builds the command URL from it. The command's
 * formatter, or the default one when none resolves, must implement IHttpChannelCommandFormatter
 * and shapes the request. An optional plugin from the container scope may edit the request between
 * header preparation and content writing. HTTP error statuses go through the error mapper, and
 * other failures are logged with the command type and rethrown.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.AppCommon.Commands.Formatters;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.CommandGateway;
using BELLAREN.Infrastructure.CommandGateway.ServiceChannels;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Http;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;

									//The Http Channel Sends an Http Command Request whose body is written
									//by the resolved command formatter
internal class HttpCommandChannel : IServiceChannel {
	private static readonly ILogger Logger = LogManager.Get(StringTable.GetString(9366));

	private readonly
		IServiceDiscovery serviceDiscovery;
	private readonly
		ICommandServiceNameResolver serviceNameResolver;
	private readonly
		IHttpCommandUrlBuilder urlBuilder;
	private readonly
		IHttpClientFactory httpClientFactory;
	private readonly
		IJsonDataSerializer jsonSerializer;
	private readonly
		IContainerScope containerScope;
	private readonly
		DefaultCommandFormatter defaultFormatter;
	private readonly
		ICommandFormatterResolver formatterResolver;
	private readonly
		IHttpErrorMapper errorMapper;

	public HttpCommandChannel(IServiceDiscovery serviceDiscovery, ICommandServiceNameResolver serviceNameDiscovery, IHttpCommandUrlBuilder httpUrlBuilder, IHttpClientFactory httpClientFactory, IJsonDataSerializer jsonSerializer, IContainerScope containerScope, DefaultCommandFormatter defaultFormatter, ICommandFormatterResolver formatterResolver, IHttpErrorMapper errorMapper) {
		this.serviceDiscovery = serviceDiscovery;
		serviceNameResolver = serviceNameDiscovery;
		urlBuilder = httpUrlBuilder;
		this.httpClientFactory = httpClientFactory;
		this.jsonSerializer = jsonSerializer;
		this.containerScope = containerScope;
		this.defaultFormatter = defaultFormatter;
		this.formatterResolver = formatterResolver;
		this.errorMapper = errorMapper;
	}

	public ChannelDescriptorType Type => ChannelDescriptorType.Http;

	public void Dispose() {
	}

	public async Task Send(ICommandDto cmd) {
		// url is declared outside the try so MapError can log it when the failure comes after
		// GetUrl; if GetUrl itself throws, url is still null.
		string url = null;

		try {
			url = GetUrl(cmd);

			var request = await BuildRequest(cmd);
			using (var httpClient = httpClientFactory.Get())
				await httpClient.Send(url, request, StringTable.GetString(20915));
		} catch (HttpClientErrorStatusException exception) {
			// An exception thrown from this catch clause is not caught by the next catch, so
			// mapped HTTP errors skip the generic error log.
			throw MapError(exception, url);
		} catch (Exception exception) {
			Logger.Error(exception, StringTable.GetString(20981), cmd.GetType().FullName);
			throw;
		}
	}

	private async Task<HttpClientRequest> BuildRequest(ICommandDto cmd) {
		var request = new HttpClientRequest();

		// A formatter of the wrong kind is not skipped: the send fails with an exception naming
		// both the command type and the formatter type.
		var formatter = formatterResolver.ResolveFormatter(cmd) ?? defaultFormatter;

		if(formatter is IHttpChannelCommandFormatter httpFormatter) {
			httpFormatter.PrepareHttpRequest(request, cmd);

			// The plugin runs after PrepareHttpRequest and before SetHttpRequestContent, so it
			// sees the prepared request before its body is written.
			ApplyPlugin(request, cmd);

			await httpFormatter.SetHttpRequestContent(request, cmd);

			return request;
		}

		throw new Exception(StringTable.GetString(9349) +
							cmd.GetType().FullName +
							StringTable.GetString(9394) +
							formatter.GetType().FullName);
	}

	private string GetUrl(ICommandDto cmd) {
		var commandServiceName = serviceNameResolver.GetServiceName(cmd);
		var serviceDescriptor = serviceDiscovery.GetServiceDescriptor(commandServiceName);

		return urlBuilder.BuildUrl(serviceDescriptor.HttpUrl, cmd);
	}

	public async Task<TResponse> SendAndReceive<TResponse>(ICommandDto cmd) {
		string url = null;

		try {
			url = GetUrl(cmd);
			var request = await BuildRequest(cmd);

			// This header is added only on the request-response path, after the formatter and the
			// plugin have run.
			request.Headers.Add(new HttpClientHeader(StringTable.GetString(20518), StringTable.GetString(22769)));

			using (var httpClient = httpClientFactory.Get()) {
				var response = await httpClient.SendAndReceiveString(url, request, StringTable.GetString(22775));

				// A null response body yields default(TResponse), for example null for a reference
				// type or 0 for int, without deserializing.
				return response.ContentValue == null ? default(TResponse) : jsonSerializer.Deserialize<TResponse>(response.ContentValue);
			}
		} catch (HttpClientErrorStatusException exception) {
			throw MapError(exception, url);
		} catch (Exception exception) {
			Logger.Error(exception, StringTable.GetString(9382), cmd.GetType().FullName);
			throw;
		}
	}

	private void ApplyPlugin(HttpClientRequest request, ICommandDto cmd) {
		IHttpClientChannelPlugin plugin = null;
		containerScope.TryResolve(out plugin);

		if(plugin != null) {
			plugin.BeforeSend(request, cmd);
		}
	}

	/// <summary>
	/// A mapped exception is returned for the caller to throw. CommandGatewayErrorParsingException
	/// from the mapper passes through unchanged, and any other mapper failure is logged with the
	/// response body and URL, then replaced by a CommandGatewayException carrying the status code,
	/// the response body and the mapper's exception.
	/// </summary>
	private Exception MapError(HttpClientErrorStatusException exception, string url) {
		try {
			return errorMapper.MapClientError(exception);
		} catch (CommandGatewayErrorParsingException) {
			throw;
		} catch (Exception inner) {
			Logger.ForObject(StringTable.GetString(20916), exception.ResponseBody)
				.ForContent(StringTable.GetString(22603), url)
				.Error(inner, StringTable.GetString(9708));

			return new CommandGatewayException(
				string.Format(StringTable.GetString(9302), exception.StatusCode),
				exception.ResponseBody,
				inner);
		}
	}
}
