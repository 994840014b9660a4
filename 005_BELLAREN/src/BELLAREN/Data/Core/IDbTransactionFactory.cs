/*
 * Creates IDbTransaction instances, either by default or with methods named for read-uncommitted,
 * repeatable-read and serializable isolation.
 */
namespace BELLAREN.Data.Core;

public interface IDbTransactionFactory
{
    IDbTransaction Create();

    IDbTransaction CreateReadUncommitted();

    IDbTransaction CreateRepeatableRead();

    IDbTransaction CreateSerializable();
}
