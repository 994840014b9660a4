/*
 * Turns an HTTP client-error response into the exception the remote service reported.
 * MapClientError checks the content-type header, the injected data serializer reads the body as a
 * ServiceProblemDto, the reported type name is resolved by reflection, and a serializer from the
 * factory rebuilds the exception from its serialized text. Each failure along that path is thrown
 * as a CommandGatewayErrorParsingException carrying the raw body, the problem detail and, when
 * present, an error id; an unsupported content type throws NotSupportedException instead.
 */
using System;
using System.Linq;
using Bellaren.Core.Exceptions;
using BELLAREN.Core.CommandGateway.ExceptionSerializers;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.CommandGateway;
using BELLAREN.Infrastructure.CommandGateway.ExceptionSerializers;
using BELLAREN.Infrastructure.ErrorHandling;
using BELLAREN.Infrastructure.Exceptions;
using BELLAREN.Infrastructure.Http;

internal class HttpClientErrorConverter : IHttpErrorMapper
{
    private readonly IJsonDataSerializer                         dataSerializer;
    private readonly IExceptionSerializerFactory exceptionSerializerFactory;

    public HttpClientErrorConverter(IJsonDataSerializer dataSerializer,
                                    IExceptionSerializerFactory exceptionSerializerFactory)
    {
        this.dataSerializer             = dataSerializer;
        this.exceptionSerializerFactory = exceptionSerializerFactory;
    }

    public Exception MapClientError(HttpClientErrorStatusException ex) {
        // Header names are compared in lower case, so any casing of Content-Type matches; a
        // missing header leaves contentType null, more than one match makes SingleOrDefault throw,
        // and only the first header value is used.
        string contentType = ex.Headers.SingleOrDefault(x => x.Key.ToLower() == "content-type").Value?.FirstOrDefault();
        Exception clientError;

        // Exact string comparison: a value carrying extra parameters such as a charset does not
        // equal the constant and ends in NotSupportedException.
        if (contentType == ContentTypes.ServiceProblemDetailsJson)
        {
            clientError = createExceptionFromJson_ms(ex);
        }
        else {

            throw new NotSupportedException("Response content type '" + contentType + "' is not supported.");
        }

        return clientError;

    }

    /// <summary>
    /// Either returns the rebuilt exception or throws; a body that deserializes to null or lacks
    /// ExceptionDetails.Exception goes to the parsing-exception path.
    /// </summary>
    private Exception createExceptionFromJson_ms(HttpClientErrorStatusException ex) {
        ServiceProblemDto internalServiceErrorResponse = dataSerializer.Deserialize<ServiceProblemDto>(ex.ResponseBody);
        if (internalServiceErrorResponse?.ExceptionDetails?.Exception != null)
            return createException(ex, internalServiceErrorResponse);

        throw createCommandGatewayParsingException(ex, internalServiceErrorResponse);

    }
    private Exception createException(HttpClientErrorStatusException ex, ServiceProblemDto internalServiceErrorResponse)
    {
        var exceptionType      = internalServiceErrorResponse.ExceptionDetails.Type;
        // Type.GetType returns null rather than throwing when the name cannot be resolved, which
        // the next check turns into a parsing exception; the name generally must be
        // assembly-qualified unless the type lives in the calling assembly or the core library.
        var exceptionTypeClass = Type.GetType(exceptionType);
        if (exceptionTypeClass == null) {
            throw createCommandGatewayParsingException("Type "+ exceptionType + " cannot be found for exception \""+ internalServiceErrorResponse.Title, ex, internalServiceErrorResponse);
        }
        if (!typeof(Exception).IsAssignableFrom(exceptionTypeClass)) {
            throw createCommandGatewayParsingException("Type " + exceptionType + " is not an exception type for exception \"" + internalServiceErrorResponse.Title, ex, internalServiceErrorResponse);
        }
        // The factory can return null for a type it has no serializer for; this and the following
        // null check both put the title into the thrown message.
        var exceptionSerializer = exceptionSerializerFactory.Get(exceptionTypeClass);
        if (exceptionSerializer == null) {
            throw createCommandGatewayParsingException("Type " + exceptionType + " cannot be deserialized for exception \"" +  internalServiceErrorResponse.Title, ex, internalServiceErrorResponse);
        }
        var clientError = exceptionSerializer.Deserialize(internalServiceErrorResponse.ExceptionDetails.Exception, exceptionTypeClass);
        if (clientError == null)
        {
            throw createCommandGatewayParsingException("Type " + exceptionType + " deserialized to null and cannot be used for exception \"" + internalServiceErrorResponse.Title, ex, internalServiceErrorResponse);
        }
        return clientError;
    }
    /// <summary>
    /// Chooses the message: with ExceptionDetails present or a non-blank Title the message is built
    /// from Title, otherwise a fixed text says no type information was available.
    /// </summary>
    private static CommandGatewayErrorParsingException createCommandGatewayParsingException(HttpClientErrorStatusException ex, ServiceProblemDto internalServiceErrorResponse)
    {
        if (internalServiceErrorResponse?.ExceptionDetails != null) {
            return createCommandGatewayParsingException("Exception \"" + (internalServiceErrorResponse as ProblemDetailsDto).Title, ex, internalServiceErrorResponse);
        
        }
        if (!string.IsNullOrWhiteSpace((internalServiceErrorResponse as ProblemDetailsDto)?.Title))
            return createCommandGatewayParsingException("Exception \"" + (internalServiceErrorResponse as ProblemDetailsDto).Title, ex, internalServiceErrorResponse);
        else
            return createCommandGatewayParsingException("Exception body cannot be deserialized, because no type information was available.", ex, internalServiceErrorResponse);
    }
    private static CommandGatewayErrorParsingException createCommandGatewayParsingException(string titleMessage, HttpClientErrorStatusException ex, ServiceProblemDto internalServiceErrorResponse)
    {
        // ErrorId is taken only when the response object is an ApplicationProblemDto; otherwise
        // null is passed, and Detail likewise falls back to null.
        return new CommandGatewayErrorParsingException(titleMessage, ex.ResponseBody, (internalServiceErrorResponse as ProblemDetailsDto)?.Detail, (internalServiceErrorResponse as ApplicationProblemDto)?.ErrorId);
    }
}
