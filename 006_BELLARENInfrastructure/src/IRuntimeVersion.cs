using System.Threading.Tasks;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// The version of the running system.
    /// </summary>
    public interface IRuntimeVersion
    {
        Task<string> GetSystemVersion();
    }
}
