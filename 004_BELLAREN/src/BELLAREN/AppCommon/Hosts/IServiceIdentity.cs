namespace BELLAREN.AppCommon.Hosts;

/// <summary>
/// Provides an unique identification for each host service instance
/// </summary>
public interface IServiceIdentity
{
    /// <summary>
    /// Must differ between instances of the same service so each host can be told apart.
    /// </summary>
    string UniqueServiceId { get; }
}
