/*
 * Comparison outcome: an equality flag plus a read-only list of property differences.
 */
using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Comparing
{
    public interface ICompareResult
    {
        bool AreEqual { get; }

        IReadOnlyList<ICompareDifference> Differences { get; }
    }
}
