/*
 * Central tracing constants: the fallback sampler probability, source and service names, the
 * context property prefix, builders for span names, and attribute keys grouped by area. Span names
 * come from a type's full name or from an exchange and queue pair, and the key strings use
 * OpenTelemetry semantic-convention names.
 */
using System;

namespace BELLAREN.Infrastructure.Tracing
{
    public static class TracingDefaults
    {
        public const double DefaultSamplerProbability = 0.1;

        public const string DefaultSourceName = "bellaren.otel.default";

        public const string DefaultServiceName = "unknown_service";

        /// <summary>
        /// No service version is set by default.
        /// </summary>
        public const string DefaultServiceVersion = null;

        public const string ContextPropertyPrefix = "otel.";

        /// <summary>
        /// Prepends "otel." to the key, so "trace_id" becomes "otel.trace_id"; a null value gives
        /// just the prefix.
        /// </summary>
        public static string SetContextPropertyPrefix(string value) => ContextPropertyPrefix + value;

        public static class Span
        {
            /// <summary>
            /// Uses FullName, so namespace Orders and class Create give "command Orders.Create"; a
            /// null commandType throws NullReferenceException.
            /// </summary>
            public static string Command(Type commandType)
            {
                return $"command {commandType.FullName}";
            }

            public static string Event(Type eventType)
            {
                return $"event {eventType.FullName}";
            }

            /// <summary>
            /// Exchange "orders" and queue "created" give "queue_message orders/created receive";
            /// null parts become empty, giving "queue_message / receive".
            /// </summary>
            public static string QueueMessage(string exchange, string queue)
            {
                var from = $"{exchange}/{queue}";

                return $"queue_message {from} receive";
            }
        }

        public static class Attributes
        {
            /// <summary>
            /// Nested classes group the keys by area, and each value is the standard OpenTelemetry
            /// attribute name.
            /// </summary>
            public static class OpenTelemetry
            {
                public static class Database
                {
                    public const string Operation = "db.operation";
                    public const string Statement = "db.statement";
                }

                public static class Exception
                {
                    /// <summary>
                    /// Name of the span event that carries the three exception attributes below.
                    /// </summary>
                    public const string ExceptionEventName = "exception";
                    public const string ExceptionType = "exception.type";
                    public const string ExceptionMessage = "exception.message";
                    public const string ExceptionStacktrace = "exception.stacktrace";
                }

                public static class Messaging
                {
                    public const string System = "messaging.system";
                    public const string MessageId = "messaging.message.id";
                    public const string ConversationId = "messaging.message.conversation_id";
                    public const string Destination = "messaging.destination.name";

                    public static class RabbitMq
                    {
                        public const string Exchange = "messaging.rabbitmq.exchange";
                        public const string RoutingKey = "messaging.rabbitmq.routing_key";
                    }
                }

                public static class Resource
                {
                    public const string ServiceName = "service.name";
                    public const string ServiceNamespace = "service.namespace";
                    public const string ServiceInstance = "service.instance.id";
                    public const string ServiceVersion = "service.version";
                }
            }
        }
    }
}
