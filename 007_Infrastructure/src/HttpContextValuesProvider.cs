/*
 * Context-value provider backed by the current HTTP request, where values are read from and
 * written to request headers. Disposing it raises the Disposed event for subscribers.
 */
using System;
using BELLAREN.AppCommon.Commands;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Http;
using Microsoft.AspNetCore.Http;

class HttpContextValuesProvider : IContextValuesProvider, IDisposable, IContextValuesProviderAccess
{
    private readonly HttpContext httpContext;
    
    public ActionSource ActionSource => ActionSource.Http;

    public HttpContextValuesProvider(HttpContext httpContext)
    {
        this.httpContext = httpContext;
    }

    public String GetValue(string key)
    {
        // The header's StringValues converts to a string, giving null for a missing header and
        // joining several values with commas.
        return httpContext.Request.Headers[key];
    }

    public void SetValue(string key, string value)
    {
        // Append adds to any existing values for the key instead of replacing them.
        httpContext.Request.Headers.Append(key, value);
    }

    public event EventHandler Disposed;

    public void Dispose()
    {
        // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it between
        // the check and the call.
        EventHandler disposed = Disposed;
        disposed?.Invoke(this, EventArgs.Empty);
    }
}
