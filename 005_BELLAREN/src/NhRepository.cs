/*
 * Implements IGeneralRepository on top of NHibernate stateless sessions that are identified by a
 * container key. Insert, update and delete hand the entity directly to a session's async method.
 * Every Find overload goes through one private QueryOver builder, which applies an optional filter
 * and an optional ascending or descending order.
 */
using BELLAREN.Data.Repository;
using BELLAREN.Infrastructure;
using NHibernate;
using NHibernate.Linq;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

internal class NhRepository : IGeneralRepository
{
    readonly string containerKey;
    public string ContainerKey { get => containerKey; }
    internal IContext Context { get; set; }
    public IStatelessSession Session
    {
        // Each read of this property calls OpenStatelessSession again, so SessionProvider must be
        // assigned beforehand, and Update, Insert, Delete and Find each request their own session.
        get => SessionProvider.OpenStatelessSession(containerKey);
    }
    internal ISessionProvider SessionProvider { get; set; }

    public NhRepository(string containerKey) => this.containerKey = containerKey;

    public Task Update(object e) => Session.UpdateAsync(e);
    public Task Insert(object e) => Session.InsertAsync(e);
    public Task Delete(object e) => Session.DeleteAsync(e);
    public Task SaveChangesAsync() => Task.CompletedTask; // Nemá to u NHibernate stateless sessions smysl

    /// <summary>
    /// Without orderBy the sort flag is never consulted, so this overload and FindAscending return
    /// the same plain filtered list.
    /// </summary>
    public Task<IList<TEntity>> FindDescending<TEntity>(Expression<Func<TEntity, bool>> predicate) where TEntity : class
        => Find<TEntity>(predicate, sort: false);

    public Task<IList<TEntity>> FindAscending<TEntity>(Expression<Func<TEntity, bool>> predicate) where TEntity : class
        => Find<TEntity>(predicate, sort: true);

    public Task<IList<TEntity>> FindDescending<TEntity>(Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy) where TEntity : class
        => Find<TEntity>(predicate, orderBy, sort: false);

    public Task<IList<TEntity>> FindAscending<TEntity>(Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy) where TEntity : class
        => Find<TEntity>(predicate, orderBy, sort: true);

    private async Task<IList<TEntity>> Find<TEntity>(Expression<Func<TEntity, bool>> predicate = null, Expression<Func<TEntity, object>> orderBy = null, bool sort = true) where TEntity : class
    {
        var query = Session.QueryOver<TEntity>();
        // A null predicate leaves the query unfiltered, returning every row of TEntity.
        if (predicate != null)
            query = query.Where(predicate);

        if (orderBy != null && sort)
            return await query.OrderBy(orderBy).Asc.ListAsync();

        if (orderBy != null && !sort)
            return await query.OrderBy(orderBy).Desc.ListAsync();

        return await query.ListAsync();
    }
}
