/*
 * Sorts transaction log types in a fixed order: repositories logs first, then command logs, then
 * message logs. Types are ranked by their position in _array. A lookup table of pairwise results
 * is built once for each comparer instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELLAREN.AppCommon.Transactions.Common;

namespace BELLAREN.AppCommon.Transactions.Coordinator
{
    public static class TransactionLogComparer
    {
        public static readonly IComparer<Type> Comparer = new TypeOrderComparer();

        private class TypeOrderComparer : IComparer<Type>
        {
            /// <summary>
            /// Example: comparing a MessageTransactionLog type with a RepositoriesTransactionLog
            /// type gives indices 2 and 0, and _table[2][0] is 1.
            /// </summary>
            public int Compare(Type l, Type r)
            {
                var li = GetIndex(l);
                var ri = GetIndex(r);

                return _table[li][ri];
            }

            private int GetIndex(Type type)
            {
                // Array.IndexOf matches Type objects exactly, so a subclass of a listed type is
                // not found and throws.
                var ret = Array.IndexOf(_array, type);

                if (ret == -1)
                {
                    throw new NotSupportedException(string.Format("Unexpected type: {0}", type));
                }

                return ret;
            }

            /// <summary>
            /// The order of this array is the sort order, so reordering its entries changes how
            /// logs are sorted.
            /// </summary>
            private static readonly Type[] _array =
            {
                typeof(RepositoriesTransactionLog),
                typeof(CommandTransactionLog),
                typeof(MessageTransactionLog)
            };

            /// <summary>
            /// Builds a 3 by 3 table of -1, 0 and 1, one cell for each pair of positions. The
            /// static _array is already set up before this instance initializer runs.
            /// </summary>
            private readonly int[][] _table = _array.Select((_, i) => _array.Select((_, j) => CompareIndex(i, j)).ToArray()).ToArray();
            
            private static int CompareIndex(int l, int r)
            {
                if (l < r) return -1;
                if (l > r) return 1;
                return 0;
            }
        }
    }
}
