/*
 * Delegate that maps an options builder to a builder of the same type, which must be a class with
 * a public parameterless constructor that builds TOptions.
 */
using System.Linq.Expressions;

namespace BELLAREN.AppCommon.Queues
{
    public delegate TBuilder Builder<TBuilder,TOptions>(TBuilder builder)
        where TBuilder : class, IOptionsBuilder<TOptions>, new();
}
