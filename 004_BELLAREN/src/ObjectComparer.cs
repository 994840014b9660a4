/*
 * Wraps two CompareNetObjects engines whose settings differ only in the difference limit. Compare
 * uses one that collects up to 100 differences, and AreEqual uses one that stops at the first.
 * Both ignore object types, so instances of different classes with matching members can compare
 * equal. Both keep the library cache between calls.
 */
using BELLAREN.Infrastructure.Comparing;
using KellermanSoftware.CompareNetObjects;

internal class ObjectComparer : IObjectComparer
{
    private readonly CompareLogic logic;
    private readonly CompareLogic equaler;

    public ObjectComparer()
    {
        this.logic = new CompareLogic();
        this.equaler = new CompareLogic();
        this.ConfigureCompareLogic();
        this.ConfigureAreEqualLogic();
    }

    private void ConfigureCompareLogic()
    {
        this.logic.Config.IgnoreObjectTypes = true;
        this.logic.Config.AutoClearCache = false;
        this.logic.Config.MaxDifferences = 100;
    }

    private void ConfigureAreEqualLogic()
    {
        this.equaler.Config.IgnoreObjectTypes = true;
        this.equaler.Config.AutoClearCache = false;
        this.equaler.Config.MaxDifferences = 1;
    }

    public ICompareResult Compare(object object1, object object2)
    {
        return (ICompareResult) new CompareResult(this.logic.Compare(object1, object2));
    }

    public bool AreEqual(object object1, object object2) => this.equaler.Compare(object1, object2).AreEqual;
}
