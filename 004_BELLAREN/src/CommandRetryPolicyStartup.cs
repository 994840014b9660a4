/// <summary>
/// Fills the transaction command policy from the command handler map once the container is built
/// (<see cref="TransactionsStartupModule"/>).
/// </summary>
internal static class CommandRetryPolicyStartup
{
    public static void Initialize(ICommandRetryPolicy policy)
    {
        policy.Subscribe();
    }
}
