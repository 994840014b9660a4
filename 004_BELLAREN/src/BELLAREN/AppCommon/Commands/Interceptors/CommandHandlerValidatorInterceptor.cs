/*
 * Validates each command before its handler runs. PreHandle lets the command validate itself into
 * a result list and, on failure, throws a BusinessException that carries one message per
 * validation result. Subclasses can override how the exception or each message is built.
 */
namespace BELLAREN.AppCommon.Commands.Interceptors;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Core.Commands.Interceptors;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Exceptions;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Validation;

public class CommandHandlerValidatorInterceptor : CommandHandlerInterceptorAbstract
{
    public override Task PreHandle(IContainerScope scope, ICommandDto command)
    {
        List<ValidationResult> validationResults = new();

        if (!command.TryValidate(validationResults))
        {
            throw GetException(validationResults);
        }

        return Task.CompletedTask;
    }

    protected virtual Exception GetException(List<ValidationResult> validationResult) =>
        new BusinessException("Een of meerdere fouten bij het valideren van het commando.", validationResult.Select(GetBusinessExceptionMessage).ToArray());

    /// <summary>
    /// A null ErrorMessage becomes an empty string, and the member names are kept so each message
    /// names the failing properties.
    /// </summary>
    protected virtual BussinessExceptionMessage GetBusinessExceptionMessage(ValidationResult validationResult)
        => new(validationResult.ErrorMessage ?? string.Empty, null, validationResult.MemberNames);
}
