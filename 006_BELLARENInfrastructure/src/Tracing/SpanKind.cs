/*
 * Internal is 1, so Server through Consumer are 2 through 5, and default(SpanKind), which is 0,
 * matches no named member.
 */
namespace BELLAREN.Infrastructure.Tracing;

public enum SpanKind
{
    Internal = 1,
    Server,
    Client,
    Producer,
    Consumer
}
