using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands.Dto;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// TestRole's queries over HTTP: the body readers, the handler, the gateway to a second handler
    /// in the same process, and the error reply.
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class CommandHttpTests
    {
        private readonly ProgramFixture program;

        public CommandHttpTests(ProgramFixture program)
        {
            this.program = program;
        }

        [Fact]
        public async Task QueryAnswersWithTheHandlersJsonAfterSendingThroughTheGateway()
        {
            // TestQueryHandler sends TestQuery2 through ICommandGateway to TestQuery2Handler before
            // it answers; a break on that path fails the request.
            var response = await program.Client.PostAsync("/test-query",
                new StringContent("{}", Encoding.UTF8, "application/json"));

            Assert.Equal(200, (int)response.StatusCode);
            Assert.Equal("application/json", response.Content.Headers.ContentType?.MediaType);
            using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
            Assert.Equal(JsonValueKind.Object, json.RootElement.ValueKind);
        }

        [Fact]
        public async Task MalformedJsonGetsTheServiceProblemReply()
        {
            var response = await program.Client.PostAsync("/test-query2",
                new StringContent("{\"a\":", Encoding.UTF8, "application/json"));

            Assert.Equal(500, (int)response.StatusCode);
            Assert.Equal("application/service-problem+json", response.Content.Headers.ContentType?.MediaType);
            using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
            Assert.Equal(JsonValueKind.Object, json.RootElement.ValueKind);
        }

        [Fact]
        public async Task MultipartAndFormPostsReachTheHandler()
        {
            var multipart = new MultipartFormDataContent
            {
                { new ByteArrayContent(Encoding.UTF8.GetBytes("file body")), "file", "a.txt" },
                { new StringContent("value"), "field" }
            };
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["__content"] = "{}" });

            var multipartResponse = await program.Client.PostAsync("/test-query2", multipart);
            var formResponse = await program.Client.PostAsync("/test-query2", form);

            Assert.Equal(200, (int)multipartResponse.StatusCode);
            Assert.Equal(200, (int)formResponse.StatusCode);
        }

        [Fact]
        public async Task FileResultIsWrittenAsAnAttachment()
        {
            var writer = new HttpResponseWriter(new ResultTypeWriterSelector(
                new List<IResultWriter> { new FileResultWriter(), new FileStreamResultWriter() }, null));
            var context = new DefaultHttpContext();
            var body = new MemoryStream();
            context.Response.Body = body;

            await writer.InvokeAsync(new CommandFileResult(Encoding.UTF8.GetBytes("report"), "text/plain", "report.txt"), context);

            Assert.Equal("text/plain", context.Response.ContentType);
            Assert.Contains("attachment", context.Response.Headers.ContentDisposition.ToString());
            Assert.Contains("report.txt", context.Response.Headers.ContentDisposition.ToString());
            Assert.Equal("report", Encoding.UTF8.GetString(body.ToArray()));

            // A stream that cannot seek (a pipe) is sent as it stands.
            var pipe = new System.IO.Pipelines.Pipe();
            await pipe.Writer.WriteAsync(Encoding.UTF8.GetBytes("piped"));
            await pipe.Writer.CompleteAsync();
            var piped = new DefaultHttpContext();
            piped.Response.Body = new MemoryStream();
            await writer.InvokeAsync(new CommandFileStreamResult(pipe.Reader.AsStream(), "text/plain", "piped.txt"), piped);
            Assert.Equal("piped", Encoding.UTF8.GetString(((MemoryStream)piped.Response.Body).ToArray()));
        }
    }
}
