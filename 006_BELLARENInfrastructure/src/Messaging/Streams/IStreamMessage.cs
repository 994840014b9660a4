/*
 * Minimal stream message that exposes PodmiotId and CommandId.
 */
namespace BELLAREN.Infrastructure.Messaging.Streams
{
    public interface IStreamMessage
    {
        string PodmiotId { get; }

        string CommandId { get; }
    }
}
