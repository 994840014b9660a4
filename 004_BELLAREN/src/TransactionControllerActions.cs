using System.Threading.Tasks;

/// <summary>
/// Commits, rolls back or schedules the commit of the transaction of a controller
/// (<see cref="CoordinatedTransaction"/>).
/// </summary>
internal static class TransactionControllerActions
{
    public static Task Commit(TransactionController controller)
    {
        return controller.Commit();
    }

    public static Task Rollback(TransactionController controller)
    {
        return controller.Rollback();
    }

    public static Task CommitIfActive(TransactionController controller)
    {
        return controller.CommitIfActive();
    }
}
