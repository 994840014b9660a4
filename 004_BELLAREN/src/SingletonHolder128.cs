using System.Threading.Tasks;

/// <summary>
/// Schedules the commit of the transaction of the controller (<see cref="CoordinatedTransaction"/>).
/// </summary>
internal static class SingletonHolder128
{
    public static Task Invoke(TransactionController controller)
    {
        return controller.CommitIfActive();
    }
}
