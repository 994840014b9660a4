using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Http;
using System.Threading.Tasks;

internal class ContentTypeHttpChannelCommandFormatter : BaseHttpChannelCommandFormatter, DefaultCommandFormatter
{
    public ContentTypeHttpChannelCommandFormatter(IJsonDataSerializer dataSerializer, ICommandContext commandContext)
        : base(dataSerializer, commandContext)
    {
    }

    /// <summary>
    /// The body comes from the JSON serializer and the headers from the base, so the content type
    /// is JSON too (the receiver reads the body by its content type).
    /// </summary>
    public override Task SetHttpRequestContent(HttpClientRequest request, ICommandDto command)
    {
        request.ContentType = "application/json";
        request.ContentValue = this.JsonSerializer.Serialize(command);

        return Task.CompletedTask;
    }
}
