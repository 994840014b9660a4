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
    /// present, so receivers must treat them as optional.
    /// </summary>
    private ICollection<HttpClientHeader> buildHeaders(ICommandDto command)
    {
        var headers = new List<HttpClientHeader>
        {
            new HttpClientHeader("x-bellaren-cmd-on", command.GetType().FullName)
        };

        if (!string.IsNullOrWhiteSpace(this.CommandContext.UzytkownikId))
            headers.Add(new HttpClientHeader("x-bellaren-appuser-on", this.CommandContext.UzytkownikId));

        if (!string.IsNullOrWhiteSpace(this.CommandContext.PodmiotId))
            headers.Add(new HttpClientHeader("x-bellaren-appuserpodmiot-on", this.CommandContext.PodmiotId));

        if (!string.IsNullOrWhiteSpace(this.CommandContext?.CommandId))
            headers.Add(new HttpClientHeader("x-bellaren-commandid-on", this.CommandContext?.CommandId));

        if (!string.IsNullOrWhiteSpace(this.CommandContext?.TransactionId))
            headers.Add(new HttpClientHeader("x-bellaren-transactionId-on", this.CommandContext?.TransactionId));

        // The "u" pattern gives a sortable string ending in Z; the value is formatted as stored,
        // without conversion to UTC.
        if (this.CommandContext?.TransactionDate != null)
            headers.Add(new HttpClientHeader("x-bellaren-transactionDate-on", this.CommandContext?.TransactionDate.Value.ToString("u")));

        if (this.CommandContext?.TransactionTimeout != null)
            headers.Add(new HttpClientHeader("x-bellaren-transactionTimeout-on", this.CommandContext?.TransactionTimeout.Value.ToString()));

        if (!string.IsNullOrWhiteSpace(this.CommandContext?.TransactionCommand))
            headers.Add(new HttpClientHeader("x-bellaren-TransactionCommand", this.CommandContext?.TransactionCommand));

        if (!string.IsNullOrWhiteSpace(this.CommandContext?.TransactionOwner))
            headers.Add(new HttpClientHeader("x-bellaren-TransactionOwner", this.CommandContext?.TransactionOwner));

        if (!string.IsNullOrWhiteSpace(this.CommandContext?.TransactionQueue))
            headers.Add(new HttpClientHeader("x-bellaren-TransactionQueue", this.CommandContext?.TransactionQueue));

        return headers;
    }
}
