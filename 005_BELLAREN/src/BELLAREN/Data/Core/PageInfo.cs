/*
 * Holds paging input and repairs bad values lazily in the getters, writing the fix back: a page
 * number of zero or less reads as 1, and a size of zero or less reads as 10, except -200, which is
 * kept.
 */
namespace BELLAREN.Data.Core
{
    public class PageInfo
    {
        private int pageNumber = 1;
        public int PageNumber { get {
                if (pageNumber <= 0) {
                    pageNumber = 1;
                }
                return pageNumber;
            } set { pageNumber = value; } }

        private int pageSize;
        public int PageSize
        {
            get
            {
                if (pageSize <= 0 && pageSize != -200)
                {
                    pageSize = 10;
                }
                return pageSize;
            }
            set { pageSize = value; }
        }
    }
}
