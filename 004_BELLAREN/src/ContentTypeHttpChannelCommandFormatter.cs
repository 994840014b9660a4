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
    /// Only the content type differs from the base class; the body still comes from the JSON
    /// serializer and the headers from the base.
    /// </summary>
    public override Task SetHttpRequestContent(HttpClientRequest request, ICommandDto command)
    {
        request.ContentType = "application/xml";
        request.ContentValue = this.JsonSerializer.Serialize(command);

        return Task.CompletedTask;
    }
}
