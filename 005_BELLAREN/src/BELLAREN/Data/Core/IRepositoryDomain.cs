/*
 * Looks up a domain object by identifier, with overloads for string, long and int ids.
 */
namespace BELLAREN.Data.Core;

using System.Threading.Tasks;

public interface IRepositoryDomain<TDomain>
    where TDomain : IDomain
{
    Task<TDomain> GetById(string id);
    Task<TDomain> GetById(long id);
    Task<TDomain> GetById(int id);
}
