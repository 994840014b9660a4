/// <summary>
/// Provider names that ConfiguredLockFactory accepts for locks and semaphores.
/// </summary>
internal class ProviderNameConstants
{
    internal class LockProviderNames
    {
        public const string ProviderName = "REDIS";
    }

    internal class SemaphoreProviderNames
    {
        public const string ProviderName = "REDIS";
    }
}
