/*
 * Reads an ICommandDto of a given Type from an HttpContext, wrapped in CommandResult.
 */
using System;
using BELLAREN.Infrastructure.Commands;
using Microsoft.AspNetCore.Http;

internal interface ICommandReader
{
	System.Threading.Tasks.Task<CommandResult<ICommandDto>> ReadCommandAsync(Type resultType, HttpContext httpContext);
}
