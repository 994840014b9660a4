using BELLAREN.AppCommon.Commands.Formatters;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Http;
using BELLAREN.Infrastructure;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Sends commands over HTTP with a JSON body and headers taken from the current command context.
/// </summary>
internal class BaseHttpChannelCommandFormatter : IHttpChannelCommandFormatter
{
    protected readonly IJsonDataSerializer JsonSerializer;
    protected readonly ICommandContext CommandContext;

    public BaseHttpChannelCommandFormatter(IJsonDataSerializer dataSerializer, ICommandContext commandContext)
    {
        this.JsonSerializer = dataSerializer;
        this.CommandContext = commandContext;
    }

    public virtual void PrepareHttpRequest(HttpClientRequest request, ICommandDto command)
    {
        // Assigns a new collection, replacing any headers already set on the request.
        request.Headers = this.buildHeaders(command);
    }

    public virtual Task SetHttpRequestContent(HttpClientRequest request, ICommandDto command)
    {
        request.ContentType = "application/json";
        request.ContentValue = this.JsonSerializer.Serialize(command);

        return Task.CompletedTask;
    }

    /// <summary>
    /// The command type header is always sent; each context header is added only when its value is
    /// present, so receivers must treat them as optional. Context headers travel under the keys
    /// the receiver's CommandContext reads (HttpContextValuesProvider answers a key with the
    /// request header of that name), dates in the context's own format.
    /// </summary>
    private ICollection<HttpClientHeader> buildHeaders(ICommandDto command)
    {
        var headers = new List<HttpClientHeader>
        {
            new HttpClientHeader("x-bellaren-cmd-on", command.GetType().FullName)
        };

        if (!string.IsNullOrWhiteSpace(this.CommandContext.UzytkownikId))
            headers.Add(new HttpClientHeader(HeadersNames.UzytkownikId, this.CommandContext.UzytkownikId));

        if (!string.IsNullOrWhiteSpace(this.CommandContext.PodmiotId))
            headers.Add(new HttpClientHeader(HeadersNames.PodmiotId, this.CommandContext.PodmiotId));

        if (!string.IsNullOrWhiteSpace(this.CommandContext?.CommandId))
            headers.Add(new HttpClientHeader(HeadersNames.CommandId, this.CommandContext?.CommandId));

        if (!string.IsNullOrWhiteSpace(this.CommandContext?.TransactionId))
            headers.Add(new HttpClientHeader(HeadersNames.TransactionId, this.CommandContext?.TransactionId));

        // The value is formatted as stored, without conversion to UTC.
        if (this.CommandContext?.TransactionDate != null)
            headers.Add(new HttpClientHeader("TRD", this.CommandContext?.TransactionDate.Value.ToString(dataFormats.DateTime)));

        if (this.CommandContext?.TransactionTimeout != null)
            headers.Add(new HttpClientHeader("TRT", this.CommandContext?.TransactionTimeout.Value.ToString()));

        if (!string.IsNullOrWhiteSpace(this.CommandContext?.TransactionCommand))
            headers.Add(new HttpClientHeader("TRC", this.CommandContext?.TransactionCommand));

        if (!string.IsNullOrWhiteSpace(this.CommandContext?.TransactionOwner))
            headers.Add(new HttpClientHeader("TRO", this.CommandContext?.TransactionOwner));

        if (!string.IsNullOrWhiteSpace(this.CommandContext?.TransactionQueue))
            headers.Add(new HttpClientHeader("TRQ", this.CommandContext?.TransactionQueue));

        return headers;
    }
}
