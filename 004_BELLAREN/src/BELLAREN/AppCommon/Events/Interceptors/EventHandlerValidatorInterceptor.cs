/*
 * Validates each event before its handler runs and turns failed validation into a
 * BusinessException carrying one message per validation result. On success it returns an already
 * completed task. Subclasses can override how the whole exception and each per-result message are
 * built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Exceptions;
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.Events.Interceptors;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Validation;

namespace BELLAREN.AppCommon.Events.Interceptors
{
    public class EventHandlerValidatorInterceptor : EventHandlerInterceptorAbstract
    {
        public override Task PreHandle(IContainerScope scope, IEvent @event)
        {
            List<ValidationResult> validationResult = new List<ValidationResult>();
            if (!@event.TryValidate(validationResult))
            {
                // The method is not async, so the exception reaches the caller directly rather
                // than inside a faulted task.
                throw GetException(validationResult);
            }

            return Task.CompletedTask;
        }

        protected virtual Exception GetException(List<ValidationResult> validationResult)
        {
            return new BusinessException("Wystąpiły błędy walidacji komendy", validationResult.Select(GetBusinessExceptionMessage).ToArray());
        }

        protected virtual BussinessExceptionMessage GetBusinessExceptionMessage(ValidationResult validationResult)
        {
            // A null error message becomes an empty string, and the member names are passed
            // through unchanged.
            return new BussinessExceptionMessage(validationResult.ErrorMessage ?? string.Empty, null, validationResult.MemberNames);
        }
    }
}
