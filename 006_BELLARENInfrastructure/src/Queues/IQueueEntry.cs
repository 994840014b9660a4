using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Queues
{
    /// <summary>
    /// Wpis pobrany z kolejki.
    /// </summary>
    public interface IQueueEntry<out T> where T : class
    {
        string Id { get; }

        T Value { get; }

        Task CompleteAsync();

        Task AbandonAsync();
    }
}
