/*
 * Asynchronously supplies a repository, either with no argument or for a given container key.
 */
namespace BELLAREN.Data.Core;

using System.Threading.Tasks;

public interface IRepositoryProvider<TRepository> where TRepository : IRepository
{
    Task<TRepository> Get();

    Task<TRepository> Get(string containerKey);
}
