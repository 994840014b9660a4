using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using BELLAREN.Core.CommandGateway.ExceptionSerializers;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.ErrorHandling;
using BELLAREN.Infrastructure.Exceptions;
using BELLAREN.Infrastructure.Http;

namespace BELLAREN.AppCommon.Exceptions
{
    /// <summary>
    /// Turns any exception into a <see cref="ServiceProblemDto"/> reply
    /// (application/service-problem+json). The status comes from <see cref="IHttpException"/>,
    /// else 500. An exception that has a serializer travels serialized in
    /// ExceptionDetails.Exception, which a calling service's HttpClientErrorConverter turns back
    /// into the typed exception.
    /// </summary>
    public class DefaultExceptionResultFormatter : IExceptionHttpResponseFormatter
    {
        private readonly IJsonDataSerializer serializer;
        private readonly IExceptionSerializerFactory exceptionSerializers;

        public DefaultExceptionResultFormatter(IJsonDataSerializer serializer, IExceptionSerializerFactory exceptionSerializers)
        {
            this.serializer = serializer;
            this.exceptionSerializers = exceptionSerializers;
        }

        public Task<HttpErrorResponse> GetResponse(Exception exception, HttpRequestMetadata requestMetadata)
        {
            var status = (exception as IHttpException)?.HttpCode ?? HttpStatusCode.InternalServerError;
            var businessException = exception as IBusinessException;
            var errorId = string.IsNullOrEmpty(businessException?.ErrorId) ? Guid.NewGuid().ToString("N") : businessException.ErrorId;

            var problem = new ServiceProblemDto
            {
                Status = (int)status,
                Title = exception.Message,
                Type = exception.GetType().Name,
                Instance = requestMetadata?.Path,
                ErrorId = errorId,
                ExceptionDetails = new ExceptionDetailsDto
                {
                    Message = exception.Message,
                    Type = exception.GetType().FullName,
                    StackTrace = exception.StackTrace,
                    Raw = exception.ToString(),
                    Exception = this.exceptionSerializers.Get(exception.GetType())?.Serialize(exception)
                }
            };

            return Task.FromResult(new HttpErrorResponse
            {
                Body = this.serializer.Serialize(problem),
                ErrorId = errorId,
                StatusCode = status,
                SkipErrorLogging = businessException?.IsLogged ?? false,
                Headers = new Dictionary<string, IEnumerable<string>>
                {
                    ["Content-Type"] = new[] { ContentTypes.ServiceProblemDetailsJson }
                }
            });
        }
    }
}
