/*
 * Request filter that passes each call on to all registered response filters. BeforeExecute calls
 * every filter's OnEnter and AfterExecute calls every filter's OnExit, both in the order the
 * injected sequence supplied them.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;

internal class FilterPipeline : IRequestFilter
{
    private readonly List<IResponseFilter> _dispatchInterceptors;

    public FilterPipeline(IEnumerable<IResponseFilter> dispatchInterceptors)
    {
        // ToList enumerates the injected sequence once, so every request iterates the same fixed
        // list.
        _dispatchInterceptors = dispatchInterceptors.ToList();
    }

    public void BeforeExecute(HttpContext context, HttpCommandDescriptor command)
    {
        foreach (var x in _dispatchInterceptors)
        {
            x.OnEnter(context, command);
        }
    }

    public void AfterExecute(HttpContext context, HttpCommandDescriptor command)
    {
        foreach (var x in _dispatchInterceptors)
        {
            x.OnExit(context, command);
        }
    }
}
