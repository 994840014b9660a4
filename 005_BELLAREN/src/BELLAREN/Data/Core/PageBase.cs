/*
 * Paging metadata without the items: the requested page info, the offset and the total item count.
 */
namespace BELLAREN.Data.Core
{
    public class PageBase
    {
        public PageInfo PageInfo { get; set; }
        public int Offset { get; set; }
        public int TotalItems { get; set; }
    }
}
