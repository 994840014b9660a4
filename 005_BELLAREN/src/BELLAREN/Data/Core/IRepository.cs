/*
 * Every repository exposes a ContainerKey string. Command and query repositories for an IDomain
 * type both inherit GetById from IRepositoryDomain. The command side adds Add and Update. The
 * query side adds four SearchPaged overloads that differ only in whether they take column aliases
 * and explicit rowsCount/skipRows. Each returns a Page filtered by a DataQuery, with sorting
 * optional.
 */
namespace BELLAREN.Data.Core;

using System.Threading.Tasks;

public interface IRepository
{
    string ContainerKey { get; }
}

public interface ICommandRepositoryDomain<TDomain> : ICommandRepository, IRepository, IRepositoryDomain<TDomain>
    where TDomain : IDomain
{
    Task Add(TDomain domain);

    Task Update(TDomain domain);
}

public interface IQueryRepositoryDomain<TDomain> : IQueryRepository, IRepository, IRepositoryDomain<TDomain>
    where TDomain : IDomain
{
    Task<Page<TDomain>> SearchPaged(string[] aliases, DataQuery query, PageInfo pi, DataQuerySort[] sorting = null);

    Task<Page<TDomain>> SearchPaged(string[] aliases, int rowsCount, int skipRows, DataQuery query, PageInfo pi,
        DataQuerySort[] sorting = null);

    Task<Page<TDomain>> SearchPaged(DataQuery query, PageInfo pi, DataQuerySort[] sorting = null);

    Task<Page<TDomain>> SearchPaged(int rowsCount, int skipRows, DataQuery query, PageInfo pi,
        DataQuerySort[] sorting = null);
}
