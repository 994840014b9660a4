/*
 * Describes a query filter as a tree: each node holds column conditions and nested subqueries,
 * combined by Join, which starts as AND.
 */
using System.Collections.Generic;

namespace BELLAREN.Data.Core
{
    public class DataQuery
    {
        public DataQuery() {
            Columns = new List<DataQueryColumn>();
            Queries = new List<DataQuery>();
            Join = DataQueryJoin.AND;
        }

        public DataQueryJoin Join { get; set; }

        public List<DataQueryColumn> Columns { get; set; }

        public List<DataQuery> Queries { get; set; }
    }
}
