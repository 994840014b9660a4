using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Locking
{
    /// <summary>
    /// Tworzy blokady i semafory rozproszone wg konfiguracji grupy.
    /// </summary>
    public interface IDistributedLockFactory
    {
        Task<IDistributedLock> GetLock(string name, string group = null);

        Task<IDistributedSemaphore> GetSemaphore(string name, string group = null);
    }
}
