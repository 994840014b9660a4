/*
 * Declares an untyped repository whose Insert, Update and Delete accept any object, alongside a
 * separate SaveChangesAsync. FindAscending and FindDescending return reference-type entities
 * matching a predicate, optionally ordered by a key selector. They take expression trees rather
 * than delegates, so an implementation can inspect or translate them.
 */
using BELLAREN.Data.Core;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BELLAREN.Data.Repository;

public interface IGeneralRepository : IRepository
{
    Task Insert(object entity);

    Task Delete(object entity);

    Task SaveChangesAsync();

    Task Update(object entity);

    Task<IList<TEntity>> FindDescending<TEntity>(Expression<Func<TEntity, bool>> wherExpression)
        where TEntity : class;

    Task<IList<TEntity>> FindAscending<TEntity>(Expression<Func<TEntity, bool>> wherExpression)
        where TEntity : class;

    Task<IList<TEntity>> FindDescending<TEntity>(Expression<Func<TEntity, bool>> wherExpression,
        Expression<Func<TEntity, object>> orderByExpression) where TEntity : class;

    Task<IList<TEntity>> FindAscending<TEntity>(Expression<Func<TEntity, bool>> wherExpression,
        Expression<Func<TEntity, object>> orderByExpression) where TEntity : class;
}
