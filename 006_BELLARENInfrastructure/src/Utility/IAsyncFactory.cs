/*
 * Creates the async lock and the async auto-reset event behind their interfaces.
 */
namespace BELLAREN.Infrastructure.Utility;

public interface IAsyncFactory
{
    IAsyncLock CreateAsyncLock();
    IAsyncAutoResetEvent CreateAsyncAutoResetEvent();
}
