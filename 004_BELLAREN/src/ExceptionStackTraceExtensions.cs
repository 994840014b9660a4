/*
 * Attaches text to an exception as its remote stack trace, followed by an end-of-trace separator
 * line. It does this by writing the private _remoteStackTraceString field of Exception through a
 * compiled delegate.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

#nullable enable

internal static class ExceptionStackTraceExtensions
{
    internal static Exception AppendStackTraceContext(this Exception ex, string remoteStackTraceAdditionalInfo)
    {
        // The assignment replaces any earlier remote trace text, and the same instance is returned
        // so callers can throw it.
        return remoteStackTrace.Invoke(ex, remoteStackTraceAdditionalInfo + Environment.NewLine + "--- End of stack trace from previous location ---" + Environment.NewLine);
    }

    /// <summary>
    /// Compiled once at type initialization; if Exception has no field by that name, building the
    /// expression throws and the type fails to initialize.
    /// </summary>
    private static readonly Func<Exception, string, Exception> remoteStackTrace = new Func<Func<Exception, string, Exception>>(() =>
    {
        var exceptionParameter = Expression.Parameter(typeof(Exception));
        var additionalInfoParameter = Expression.Parameter(typeof(string));
        
        var remoteStackTraceInfo = typeof(Exception).GetField("_remoteStackTraceString", BindingFlags.NonPublic | BindingFlags.Instance);

        var taggedExpression = Expression.Assign(Expression.Field(exceptionParameter, remoteStackTraceInfo!), additionalInfoParameter);
        var returnExpression = Expression.Block(taggedExpression, exceptionParameter);
        var lambda = Expression.Lambda<Func<Exception, string, Exception>>(returnExpression, exceptionParameter, additionalInfoParameter);

        var func = lambda.Compile();
        return func;
    }).Invoke();
}
