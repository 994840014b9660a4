/*
 * Immutable span status with shared Ok, Unset and Error instances. A description can be attached
 * only to an Error status, and WithDescription returns the same value when nothing would change.
 */
namespace BELLAREN.Infrastructure.Tracing
{
    public readonly struct SpanStatus
    {
        public static readonly SpanStatus Ok = new SpanStatus(SpanStatusCode.Ok);

        public static readonly SpanStatus Unset = new SpanStatus(SpanStatusCode.Unset);

        public static readonly SpanStatus Error = new SpanStatus(SpanStatusCode.Error);

        public SpanStatusCode StatusCode { get; }

        public string Description { get; }

        private SpanStatus(SpanStatusCode statusCode, string description = null)
        {
            StatusCode = statusCode;
            Description = description;
        }

        public SpanStatus WithDescription(string description)
        {
            // For example, Ok.WithDescription("x") returns Ok unchanged, while
            // Error.WithDescription("x") returns a new Error carrying "x".
            if (StatusCode != SpanStatusCode.Error || Description == description)
            {
                return this;
            }

            return new SpanStatus(StatusCode, description);
        }
    }
}
