/*
 * Compares two objects, either with full difference details or as a plain equality check.
 */
namespace BELLAREN.Infrastructure.Comparing
{
    public interface IObjectComparer
    {
        ICompareResult Compare(object object1, object object2);

        bool AreEqual(object object1, object object2);
    }
}
