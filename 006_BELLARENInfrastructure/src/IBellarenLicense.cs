namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// The licence of the BELLAREN system.
    /// </summary>
    public interface IBellarenLicense
    {
        void CheckLicense();
    }
}
