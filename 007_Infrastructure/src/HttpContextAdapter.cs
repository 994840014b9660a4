/*
 * Exposes an ASP.NET Core HttpContext through the IHttpContext operations for cookies, headers,
 * query values, redirects and writing response bodies. Once SetParent has stored a parent, every
 * other member asks that parent first instead of touching its own HttpContext. Members that write
 * a response or redirect raise a handled flag, which IsHandled reports unless a parent answers
 * instead. Several paths dereference HttpContext without null checks, so it must be assigned
 * before those calls.
 */
using System;
using System.IO;
using System.Net.Mime;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.Net.Http.Headers;
using BELLAREN.AppCommon.Commands;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Http;

internal class HttpContextAdapter : IHttpContext, IHttpContextAccessor, IHttpContextParentInitialize, IRequestContextProvider
{
    /// <summary>
    /// When non-null, calls are answered by this parent rather than by the local HttpContext.
    /// </summary>
    private IHttpContext _HttpContextParent;

    public Microsoft.AspNetCore.Http.HttpContext HttpContext { get; set; }
    /// <summary>
    /// Raised by Redirect, ReturnBytes, ReturnHtml and ReturnStream; IsHandled reads it only when
    /// no parent is set.
    /// </summary>
    private bool _isHandled;

    public void ClearAllCookies(string[] cookies = null)
    {
        if (_HttpContextParent != null)
        {
            _HttpContextParent.ClearAllCookies(cookies);
            return;
        }
        // Names in cookies are kept; a null or empty array deletes every cookie the request sent,
        // e.g. request cookies a, b, c with ["b"] deletes a and c.
        var except = new System.Collections.Generic.HashSet<string>();
        if (cookies != null && cookies.Length > 0) except = new System.Collections.Generic.HashSet<string>(cookies);
        foreach (var cookie in HttpContext.Request.Cookies)
        {
            // Only cookies present on the incoming request are considered; deletion is sent as a
            // response cookie.
            if (!except.Contains(cookie.Key)) HttpContext.Response.Cookies.Delete(cookie.Key);
        }
    }

    public void AddCookieResponse(string key, string value)
    {
        if (_HttpContextParent != null)
        {
            _HttpContextParent.AddCookieResponse(key, value);
            return;
        }
        var context = HttpContext.Response.Cookies;
        if (context == null) return;
        // Appends with default CookieOptions, unlike the overload below.
        context.Append(key, value, new Microsoft.AspNetCore.Http.CookieOptions());
    }

    public void AddCookieResponse(string key, string value, CookieConfiguration configuration)
    {
        if (_HttpContextParent != null)
        {
            _HttpContextParent.AddCookieResponse(key, value, configuration);
            return;
        }
        var context = HttpContext.Response.Cookies;
        if (context == null) return;
        // The caller's configuration is turned into CookieOptions through ToCookieOptions.
        context.Append(key, value, CookieConfigurationExtensions.ToCookieOptions(configuration));
    }

    public string GetCookieRequest(string key)
    {
        if (_HttpContextParent != null) return _HttpContextParent.GetCookieRequest(key);
        // The key check makes an absent cookie return null.
        if (HttpContext?.Request?.Cookies?.ContainsKey(key) == true)
            return HttpContext?.Request?.Cookies[key];
        return null;
    }

    public void Redirect(string url)
    {
        if (_HttpContextParent != null)
        {
            _HttpContextParent.Redirect(url);
            // The local flag is raised too, though IsHandled reads the parent's while one is set.
            _isHandled = true;
            return;
        }
        HttpContext.Response.Redirect(url);
        _isHandled = true;
    }
    public bool IsHandled
    {
        get
        {
            if (_HttpContextParent != null) return _HttpContextParent.IsHandled;
            return _isHandled;
        }
    }
    public async Task ReturnBytes(byte[] content, string fileName, string contentType = null)
    {
        if (_HttpContextParent != null)
        {
            await _HttpContextParent.ReturnBytes(content, fileName, contentType);
            return;
        }
        using (var stream = new MemoryStream(content))
        {
            // Inline = false yields an attachment disposition carrying fileName.
            var result = new System.Net.Mime.ContentDisposition { FileName = fileName, Inline = false };
            HttpContext.Response.Headers.Add("Content-Disposition", result.ToString());
            HttpContext.Response.ContentType = contentType;
            // Asks browsers not to guess a type other than ContentType.
            HttpContext.Response.Headers.Add("X-Content-Type-Options", "nosniff");
            // Copies the whole array into the response body.
            await stream.CopyToAsync(HttpContext.Response.Body);
        }
        _isHandled = true;
    }
    public bool IsResponseHeadersContainsKey(string key)
    {
        if (_HttpContextParent != null) return _HttpContextParent.IsResponseHeadersContainsKey(key);
        return HttpContext?.Response?.Headers?.ContainsKey(key) == true;
    }
    public bool IsRequestHeadersContainsKey(string key)
    {
        if (_HttpContextParent != null) return _HttpContextParent.IsRequestHeadersContainsKey(key);
        return HttpContext?.Request?.Headers?.ContainsKey(key) == true;
    }
    public string GetRequestHeader(string key)
    {
        if (_HttpContextParent != null) return _HttpContextParent.GetRequestHeader(key);
        var value = HttpContext?.Request?.Headers?[key];
        // HasValue is false only when HttpContext, Request or Headers is null.
        if (!value.HasValue)
            return null;
        // StringValues converts to string, joining several values with commas.
        return value.Value;
    }
    public void AddResponseHeader(string key, Microsoft.Extensions.Primitives.StringValues value)
    {
        if (_HttpContextParent != null) _HttpContextParent.AddResponseHeader(key, value);
        if (HttpContext == null) return;
        var context = HttpContext.Response;
        if (context == null) return;
        var headers = context.Headers;
        if (headers == null) return;
        headers.Add(key, value);
    }
    public bool IsRequestPathStartsWithSegments(string segment)
    {
        if (_HttpContextParent != null) return _HttpContextParent.IsRequestPathStartsWithSegments(segment);
        // Matches whole segments only: "/api" matches "/api/x" but not "/apix".
        return HttpContext?.Request?.Path.StartsWithSegments(new Microsoft.AspNetCore.Http.PathString(segment)) == true;
    }
    public string GetQueryParam(string key)
    {
        if (_HttpContextParent != null) return _HttpContextParent.GetQueryParam(key);
        // The key check makes an absent parameter return null.
        if (HttpContext.Request.Query.ContainsKey(key))
            return HttpContext.Request.Query[key];
        return null;
    }
    public Task ReturnHtml(string html)
    {
        if (_HttpContextParent != null) return _HttpContextParent.ReturnHtml(html);
        HttpContext.Response.ContentType = "text/html; charset=UTF-8";
        // The flag is raised before the write has finished.
        _isHandled = true;
        return HttpContext.Response.WriteAsync(html, System.Text.Encoding.UTF8);
    }
    public async Task ReturnStream(Stream stream)
    {
        if (_HttpContextParent != null)
        {
            await _HttpContextParent.ReturnStream(stream);
            return;
        }
        var outputStream = HttpContext.Response.Body;
        // The caller's stream is disposed here once copying ends.
        using (stream)
        {
            try
            {
                // A null count copies to the end; RequestAborted cancels the copy when the client
                // disconnects.
                await StreamCopyOperation.CopyToAsync(stream, outputStream, null, HttpContext.RequestAborted);
            }
            catch (OperationCanceledException)
            {
                // Aborts the connection after a cancelled copy; the handled flag is still set
                // below.
                HttpContext.Abort();
            }
        }
        _isHandled = true;
    }
    /// <summary>
    /// Passing null makes the adapter use its own HttpContext again.
    /// </summary>
    public void SetParent(IHttpContext parent)
    {
        _HttpContextParent = parent;
    }
}
