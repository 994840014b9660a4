using System.Threading.Tasks;

/// <summary>
/// Rolls back the transaction of the controller (<see cref="CoordinatedTransaction"/>).
/// </summary>
internal static class SingletonHolder127
{
    public static Task Invoke(TransactionController controller)
    {
        return controller.Rollback();
    }
}
