/*
 * Builds a linked chain from a sequence of arguments. The factory turns each argument into an
 * item, each item is passed to the previous item's Consume, and the first item is returned.
 */
using BELLAREN.Infrastructure.IoC;
using System;
using System.Collections.Generic;

internal class ChainBuilder<TArgs, TResult> : ICollectionBuilder<TArgs, TResult> where TResult : class, IConsumer<TResult>
{
    private readonly Func<TArgs, TResult> _factory;

    public ChainBuilder(Func<TArgs, TResult> factory)
    {
        _factory = factory;
    }

    public TResult Build(IEnumerable<TArgs> args)
    {
        TResult  head = default(TResult);
        IConsumer<TResult> prev = null;
        foreach (var arg in args)
        {
            // For a, b, c this gives A.Consume(B) and B.Consume(C), and returns A; an empty
            // sequence returns null.
            TResult  current = _factory(arg);
            if (prev != null)
            {
                prev.Consume(current);
            }
            prev = current;
            if (head == null)
            {
                head = current;
            }
        }
        return head;
    }
}
