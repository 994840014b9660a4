using M = BELLAREN.Infrastructure.Tracing.TracingDefaults.Attributes.OpenTelemetry.Messaging;

/// <summary>
/// OpenTelemetry messaging attribute names for RabbitMQ consumer spans (TracingDefaults where it has
/// them).
/// </summary>
internal static class SemanticConventions
{
    public const string MessagingSystem = M.System;
    public const string Rabbitmq = "rabbitmq";
    public const string MessagingMessageId = M.MessageId;
    public const string MessagingConversationId = M.ConversationId;
    public const string MessagingDestination = M.Destination;
    public const string MessagingDestinationKind = M.RabbitMq.Exchange;
    public const string MessagingRabbitmqRoutingKey = M.RabbitMq.RoutingKey;
}
