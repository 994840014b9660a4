/*
 * Exposes a CompareNetObjects Difference through ICompareDifference, forwarding the property name
 * and both compared values on each read.
 */
using BELLAREN.Infrastructure.Comparing;
using KellermanSoftware.CompareNetObjects;

internal class DifferenceAdapter : ICompareDifference
{
    private readonly Difference difference;

    public DifferenceAdapter(Difference difference) => this.difference = difference;

    public string PropertyName => this.difference.PropertyName;

    public object Object1 => this.difference.Object1;

    public object Object2 => this.difference.Object2;
}
