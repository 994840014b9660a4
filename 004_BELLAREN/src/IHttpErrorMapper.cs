/*
 * Turns an HTTP client error-status exception into another exception for callers.
 */
using System;
using BELLAREN.Infrastructure.Http;

internal interface IHttpErrorMapper
{
    Exception MapClientError(HttpClientErrorStatusException exception);
}
