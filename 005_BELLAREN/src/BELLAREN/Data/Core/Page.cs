/*
 * A page of results: the items of type T plus the paging details inherited from PageBase.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace BELLAREN.Data.Core
{
    public class Page<T> : PageBase
    {
        public IList<T> Items { get; set; }
    }
}
