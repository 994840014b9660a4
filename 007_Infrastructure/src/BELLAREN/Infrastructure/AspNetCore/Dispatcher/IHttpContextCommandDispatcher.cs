/*
 * Contract that handles an HTTP request as a command of a given type.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.AspNetCore.Dispatcher;

public interface IHttpContextCommandDispatcher
{
    Task Handle(HttpContext httpContext, Type commandType);
}
