/*
 * Typed variant whose SetId takes a domain of the given type.
 */
namespace BELLAREN.DataNh
{
    public interface INhTransactionalDomain<TDomain> : INhTransactionalDomain
    {
        void SetId(TDomain domain);

    }
}
