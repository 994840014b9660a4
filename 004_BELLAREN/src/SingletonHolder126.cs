using System.Threading.Tasks;

/// <summary>
/// Commits the transaction of the controller (<see cref="CoordinatedTransaction"/>).
/// </summary>
internal static class SingletonHolder126
{
    public static Task Invoke(TransactionController controller)
    {
        return controller.Commit();
    }
}
