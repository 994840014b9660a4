namespace BELLAREN.Infrastructure.CommandGateway.ServiceChannels
{
    /// <summary>
    /// Kanał typu kolejka.
    /// </summary>
    public interface IQueueServiceChannel : IServiceChannel
    {
    }
}
