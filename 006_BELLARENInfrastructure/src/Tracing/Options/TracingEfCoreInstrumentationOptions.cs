/*
 * EF Core tracing flags: the operation attribute is on by default and the statement attribute is
 * off.
 */
namespace BELLAREN.Infrastructure.Tracing.Options
{
    public class TracingEfCoreInstrumentationOptions
    {
        public bool SetStatementAttribute { get; set; } = false;
        public bool SetOperationAttribute { get; set; } = true;
    }
}
