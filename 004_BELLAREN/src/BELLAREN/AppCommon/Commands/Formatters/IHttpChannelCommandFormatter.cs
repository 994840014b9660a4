/*
 * Lets a command formatter shape an HTTP request from a command, synchronously preparing the
 * request and asynchronously setting its content.
 */
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Http;

namespace BELLAREN.AppCommon.Commands.Formatters;

public interface IHttpChannelCommandFormatter : ICommandFormatter
{
    void PrepareHttpRequest(
        HttpClientRequest request,
        ICommandDto command);
    Task SetHttpRequestContent(
        HttpClientRequest request,
        ICommandDto command);
}
