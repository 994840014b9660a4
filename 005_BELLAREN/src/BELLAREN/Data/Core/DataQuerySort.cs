/*
 * Pairs a column name with its sort direction.
 */
namespace BELLAREN.Data.Core
{
    public class DataQuerySort
    {
        public string Column { get; set; }
        public DataQuerySortType Sort { get; set; }
    }
}
