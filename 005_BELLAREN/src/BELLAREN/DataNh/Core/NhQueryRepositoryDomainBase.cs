/*
 * Runs paged searches for a domain type through NHibernate criteria. The public overloads build a
 * criteria, either plain or with eagerly joined aliases. They then turn a PageInfo into skip/take
 * values, or use the skip/take values they were given. PagedSearch adds the filter built from the
 * DataQuery tree and counts the total on a cloned criteria. It then applies offset and sorting and
 * loads distinct root entities into a Page. Sort column names are rewritten to match the alias
 * names that BuildDbQuery creates for dotted paths.
 */
using BELLAREN.Data.Core;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using NHibernate.Transform;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BELLAREN.DataNh.Core
{
    /// <summary>
    /// impl. do <see cref="IQueryRepositoryDomain{TDomain}"/> com NHibernate
    /// </summary>
    /// <typeparam name="TDomain">o tipo do domínio</typeparam>
    public abstract class NhQueryRepositoryDomainBase<TDomain> : NhRepositoryDomainBase<TDomain>, IQueryRepositoryDomain<TDomain>
        where TDomain : class, IDomain
    {
        /// <summary>
        /// pesquisa paginada da entidade com showcolumns, query e ordering opcionais
        /// </summary>
        /// <param name="aliases"></param>
        /// <param name="query"></param>
        /// <param name="pi"></param>
        /// <param name="sorting"></param>
        /// <returns></returns>
        public Task<Page<TDomain>> SearchPaged(string[] aliases, DataQuery query, PageInfo pi, DataQuerySort[] sorting = null)
        {
            // The aliases become eager left joins, and skip/take are derived from pi.
            return this.SearchPaged(this.BuildDbQuery(aliases), query, sorting, pi);
        }

        public Task<Page<TDomain>> SearchPaged(string[] aliases, int rowsCount, int skipRows, DataQuery query, PageInfo pi,
            DataQuerySort[] sorting = null)
        {
            // Skip and take come straight from the caller; pi is only used to fill the returned
            // page's PageInfo and Offset.
            return this.PagedSearch(this.BuildDbQuery(aliases), query, sorting, skipRows, rowsCount, pi);
        }

        public Task<Page<TDomain>> SearchPaged(int rowsCount, int skipRows, DataQuery query, PageInfo pi,
            DataQuerySort[] sorting = null)
        {
            return this.PagedSearch(this.CreateQuery(), query, sorting, skipRows, rowsCount, pi);
        }

        /// <summary>
        /// pesquisa paginada da entidade com query e ordering opcionais
        /// </summary>
        /// <param name="query"></param>
        /// <param name="pi"></param>
        /// <param name="sorting"></param>
        /// <returns></returns>
        public Task<Page<TDomain>> SearchPaged(DataQuery query, PageInfo pi, DataQuerySort[] sorting = null)
        {
            // Passes the CreateQuery method itself, so the criteria is created only when the
            // delegate overload calls it.
            return this.SearchPaged(this.CreateQuery, query, sorting, pi);
        }

        /// <summary>
        /// pesquisa paginada da entidade com query e ordering opcionais
        /// </summary>
        /// <param name="dbQuery"></param>
        /// <param name="query"></param>
        /// <param name="sorting"></param>
        /// <param name="pi"></param>
        /// <returns></returns>
        protected async Task<Page<TDomain>> SearchPaged(Func<ICriteria> dbQuery, DataQuery query, DataQuerySort[] sorting, PageInfo pi)
        {
            var result = await this.SearchPaged(dbQuery(), query, sorting, pi);

            return result;
        }

        /// <summary>
        /// pesquisa paginada da entidade com query e ordering opcionais
        /// </summary>
        /// <param name="dbQuery"></param>
        /// <param name="query"></param>
        /// <param name="sorting"></param>
        /// <param name="pi"></param>
        /// <returns></returns>
        protected async Task<Page<TDomain>> SearchPaged(ICriteria dbQuery, DataQuery query, DataQuerySort[] sorting, PageInfo pi)
        {
            // Mutates the caller's PageInfo: any page number of zero or less becomes 1.
            pi.PageNumber = pi.PageNumber <= 0 ? 1 : pi.PageNumber;//1 if none is provided

            // Example: page 3 with size 20 gives skipRows (3-1)*20 = 40 and takes 20 rows.
            var skipRows = (pi.PageNumber - 1) * pi.PageSize;
            var rows = pi.PageSize;

            var result = await PagedSearch(dbQuery, query, sorting, skipRows, rows, pi);

            return result;
        }

        protected async Task<Page<TDomain>> PagedSearch(ICriteria query, DataQuery data_query, DataQuerySort[] sorting, int rows_to_skip, int rows_count, PageInfo pi)
        {
            // A null DataQuery adds no filter, so every row of the domain type is searched.
            if (data_query != null)
            {
                var criterion = this.BuildQuery(data_query);
                query.Add(criterion);
            }

            // The count runs on a clone taken before offset and sorting are applied, so it covers
            // the full filtered set; orders are cleared because they don't affect a count.
            ICriteria full_q_Count = (ICriteria)query.Clone();
            full_q_Count.ClearOrders();

            object fullCountResults = null;
            bool usedRowCount = false;
            var full_count = 0;
            try
            {
                // The count first tries counting entity ids; if that throws, it falls back to a
                // plain row count and records the fallback.
                fullCountResults = await full_q_Count.SetProjection(Projections.Count(Projections.Id())).UniqueResultAsync();
            }
            catch
            {
                fullCountResults = await full_q_Count.SetProjection(Projections.RowCount()).UniqueResultAsync();
                usedRowCount = true;
            }

            // A null count result leaves the total at 0; otherwise the result is unboxed as int.
            if (fullCountResults != null)
                full_count = (int)fullCountResults;

            // Offset and limit are set only after the count, so the count above is unaffected.
            SetOffSetParas(query, rows_to_skip, rows_count);     
            // Passing !usedRowCount means the default id-descending order is added only when the
            // id count succeeded.
            SetSorting2(sorting, query, !usedRowCount);

            // DistinctRootEntity collapses repeated root entities that arise from the left-joined
            // aliases into one item each.
            var items = await query.SetResultTransformer(Transformers.DistinctRootEntity).ListAsync<TDomain>();

            // Offset is recomputed from pi, not taken from rows_to_skip, and is 0 when pi is null.
            var result = new Page<TDomain>
            {
                Items = items,
                PageInfo = pi,
                Offset = pi != null ? (pi.PageNumber - 1) * pi.PageSize : 0,
                TotalItems = full_count,
            };

            return result;
        }

        #region Private

        #region DbQuery

        /// <summary>
        /// constroi uma <see cref="ICriteria"/> do domínio com os aliases informados
        /// </summary>
        /// <param name="alias"></param>
        /// <returns></returns>
        protected ICriteria BuildDbQuery(string[] alias)
        {
            // Each alias is eagerly fetched through a left outer join. A dotted path is aliased
            // with its dots removed, so "customer.address" gets the alias "customeraddress".
            ICriteria dbQuery = this.Session.CreateCriteria(typeof(TDomain));

            if (alias != null)
            {
                foreach (var id in alias)
                {
                    if (!id.Contains('.'))
                    {
                        dbQuery
                            .SetFetchMode(id, FetchMode.Eager)
                            .CreateAlias(id, id, JoinType.LeftOuterJoin);
                    }
                    else
                    {
                        dbQuery
                            .SetFetchMode(id, FetchMode.Eager)
                            .CreateAlias(id, id.Replace(".", ""), JoinType.LeftOuterJoin);
                    }
                }
            }

            return dbQuery;
        }

        /// <summary>
        /// Builds a nested AND/OR tree. Join AND gives a conjunction and any other value a
        /// disjunction. Column restrictions are added first, then each sub-query recursively.
        /// Sub-queries with neither columns nor sub-queries are skipped. A query with nothing in it
        /// returns an empty junction.
        /// </summary>
        protected ICriterion BuildQuery(DataQuery qu)
        {            
            Junction junction = null;

            if (qu.Join == DataQueryJoin.AND)
            {
                junction = Restrictions.Conjunction();
            }
            else
            {
                junction = Restrictions.Disjunction();
            }

            if (qu.Columns?.Count > 0)
            {
                foreach (var column in qu.Columns)
                {
                    var restriction = this.BuildColumnRestriction(column);
                    // A null restriction comes from a value type that has no case below, or from
                    // an IN whose value is not enumerable; such columns add no condition.
                    if (restriction != null)
                    {
                        junction.Add(restriction);
                    }
                }
            }

            if (qu.Queries?.Count > 0)
            {
                foreach (var sub_query in qu.Queries)
                {
                    if (sub_query.Columns?.Count > 0 || sub_query.Queries?.Count > 0)
                    {
                        var restriction = this.BuildQuery(sub_query);
                        junction.Add(restriction);
                    }
                }
            }

            return junction;
        }

        private static void SetOffSetParas(ICriteria query, int rows_to_skip, int rows_count)
        {
            query.SetFirstResult(rows_to_skip).SetMaxResults(rows_count);
        }
        /// <summary>
        /// Maps one column filter to an NHibernate criterion. The three LIKE forms wrap the value
        /// in wildcards, so "abc" becomes "%abc%" and matches any text containing it. IN copies the
        /// enumerable value into a list first.
        /// </summary>
        private ICriterion BuildColumnRestriction(DataQueryColumn q)
        {
            ICriterion restriction = null;
            switch (q.ValueType)
            {
                case DataQueryColumnValueType.NOT_LIKE:
                    restriction = Restrictions.Not(Restrictions.Like(q.Column, string.Format("%{0}%", q.Value)));
                    break;
                case DataQueryColumnValueType.LIKE:
                    restriction = Restrictions.Like(q.Column, string.Format("%{0}%", q.Value));
                    break;
                case DataQueryColumnValueType.ILIKE:
                    restriction = Restrictions.InsensitiveLike(q.Column, string.Format("%{0}%", q.Value));
                    break;
                case DataQueryColumnValueType.GT:
                    restriction = Restrictions.Gt(q.Column, q.Value);
                    break;
                case DataQueryColumnValueType.LT:
                    restriction = Restrictions.Lt(q.Column, q.Value);
                    break;
                case DataQueryColumnValueType.EQ:
                    restriction = Restrictions.Eq(q.Column, q.Value);
                    break;
                case DataQueryColumnValueType.NEQ:
                    restriction = Restrictions.Not(Restrictions.Eq(q.Column, q.Value));
                    break;
                case DataQueryColumnValueType.GE:
                    restriction = Restrictions.Ge(q.Column, q.Value);
                    break;
                case DataQueryColumnValueType.LE:
                    restriction = Restrictions.Le(q.Column, q.Value);
                    break;
                case DataQueryColumnValueType.NULL:
                    restriction = Restrictions.IsNull(q.Column);
                    break;
                case DataQueryColumnValueType.NOT_NULL:
                    restriction = Restrictions.IsNotNull(q.Column);
                    break;
                case DataQueryColumnValueType.IN:
                    var q_in = q.Value as System.Collections.IEnumerable;
                    if (q_in != null)
                    {
                        List<object> q_in_l = new();
                        foreach (var iter in q_in)
                        {
                            q_in_l.Add(iter);
                        }
                        restriction = Restrictions.In(q.Column, q_in_l);
                    }
                    break;
            }

            return restriction;
        }

        #endregion

        #region Sorting
        /// <summary>
        /// Joins every segment but the last with no separator, matching the alias names made in
        /// BuildDbQuery. Example: "customer.address.city" becomes "customeraddress.city". Empty
        /// segments are dropped, and names without a dot pass through unchanged.
        /// </summary>
        private static string ConvertToSqlFormat(string column_name)
        {
            if (column_name.Contains("."))
            {
                var splited = column_name.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                var last = splited.Last();
                var result = string.Join("", splited.Take(splited.Length - 1)) + "." + last;

                return result;
            }

            return column_name;
        }

        /// <summary>
        /// Orders are added in array order, and any sort type other than ASC sorts descending. With
        /// no sort given, id descending is used unless s_w_row_count is false.
        /// </summary>
        private static void SetSorting2(DataQuerySort[] sort, ICriteria query, bool s_w_row_count = true)
        {
            if (sort != null && sort.Length > 0)
            {
                foreach (var item in sort)
                {
                    if (item.Sort == DataQuerySortType.ASC)
                        query.AddOrder(Order.Asc(ConvertToSqlFormat(item.Column)));
                    else
                        query.AddOrder(Order.Desc(ConvertToSqlFormat(item.Column)));
                }
            }
            else
            {
                if (s_w_row_count)
                    query.AddOrder(Order.Desc(Projections.Id()));
            }
        }
        #endregion

        #endregion
    }
}
