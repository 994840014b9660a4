/*
 * Enumerates cache kinds; the members keep default numbering, so LOCAL is 0, REMOTE 1 and
 * LOCAL_REMOTE 2.
 */
namespace BELLAREN.Infrastructure.Cache
{
    public enum CacheType
    {
        LOCAL,

        REMOTE,

        LOCAL_REMOTE
    }
}
