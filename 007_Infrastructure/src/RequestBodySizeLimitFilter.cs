/*
 * Response filter that, on entry, sets the server's maximum request body size to the command's
 * SizeLimit. Commands without a limit leave the server setting unchanged, and OnExit does nothing.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

internal class RequestBodySizeLimitFilter : IResponseFilter
{
    public void OnEnter(HttpContext context, HttpCommandDescriptor command)
    {
        var sizeLimit = command.SizeLimit;
        if (!sizeLimit.HasValue)
        {
            return;
        }

        var sizeLimitFeature = context.Features.Get<IHttpMaxRequestBodySizeFeature>();
        // If the server does not provide this feature, the limit is simply not applied.
        if (sizeLimitFeature != null)
        {
            sizeLimitFeature.MaxRequestBodySize = command.SizeLimit;
        }
    }

    public void OnExit(HttpContext context, HttpCommandDescriptor command)
    {
    }
}
