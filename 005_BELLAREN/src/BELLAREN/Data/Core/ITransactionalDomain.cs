namespace BELLAREN.Data.Core;

/// <summary>
/// Marks domain records that take part in distributed transactions (locks and shadow copies).
/// </summary>
public interface ITransactionalDomain : IDomain
{
}
