using System;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Messaging.Streams
{
    /// <summary>
    /// Potok: subskrypcja kolejki przekazująca wiadomości do strumienia.
    /// </summary>
    public interface IMessagesPipe : IDisposable
    {
        string Key { get; }

        void Initialize(IMessagePipeConfiguration config, int index);

        Task Start();
    }
}
