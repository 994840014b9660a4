namespace BELLAREN.DataNh.Core
{
    /// <summary>
    /// Values of LockTransactionShadowCopy.
    /// </summary>
    public static class ShadowCopyFlags
    {
        public const string YES = "Y";
    }
}
