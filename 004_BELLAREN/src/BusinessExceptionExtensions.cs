/*
 * Adds business-exception details to a Serilog logger before it writes an exception. The exception
 * is flagged as logged, its ErrorId is attached as ExceptionId, and HttpCode is attached as
 * ExceptionHttpCode when present.
 */
using System;
using BELLAREN.Infrastructure.Exceptions;

static class BusinessExceptionExtensions
{
    /// <summary>
    /// 为业务异常附加异常编号和 HTTP 状态码，并标记为已记录。
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="exception"></param>
    /// <returns></returns>
    public static Serilog.ILogger WithBusinessExceptionContext(this Serilog.ILogger logger, Exception exception)
    {
        // Any other exception type, and null, returns the logger unchanged.
        if (exception is not IBusinessException businessException)
        {
            return logger;
        }

        // The flag is set here, before the caller writes, whether or not that level is enabled.
        businessException.IsLogged = true;
        var loggerForEx = logger.ForContext("ExceptionId", businessException.ErrorId);

        if (businessException.HttpCode != null)
        {
            loggerForEx = loggerForEx.ForContext("ExceptionHttpCode", businessException.HttpCode);
        }

        return loggerForEx;
    }
}
