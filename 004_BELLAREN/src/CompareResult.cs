/*
 * Adapts a CompareNetObjects ComparisonResult to ICompareResult by copying the equality flag and
 * wrapping each library Difference in a DifferenceAdapter once, at construction.
 */
using System.Collections.Generic;
using BELLAREN.Infrastructure.Comparing;
using KellermanSoftware.CompareNetObjects;

internal class CompareResult : ICompareResult
{
    private readonly bool areEqual;
    private readonly IReadOnlyList<ICompareDifference> differences;

    public bool AreEqual => this.areEqual;

    public IReadOnlyList<ICompareDifference> Differences => this.differences;

    public CompareResult(ComparisonResult result)
    {
        this.areEqual = result.AreEqual;
        // ConvertAll builds a new list, so later changes to the library result's list do not show
        // through.
        this.differences = (IReadOnlyList<ICompareDifference>) result.Differences.ConvertAll<ICompareDifference>((System.Converter<Difference, ICompareDifference>) (x => (ICompareDifference) new DifferenceAdapter(x)));
    }
}
