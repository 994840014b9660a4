/*
 * One differing property between two compared objects, with both values.
 */
namespace BELLAREN.Infrastructure.Comparing
{
    public interface ICompareDifference
    {
        string PropertyName { get; }

        object Object1 { get; }

        object Object2 { get; }
    }
}
