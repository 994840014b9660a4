using System.Collections.Generic;

internal interface ICollectionBuilder<in TItem, out TCollection> where TCollection : class, IConsumer<TCollection>
{
    TCollection Build(IEnumerable<TItem> items);
}
