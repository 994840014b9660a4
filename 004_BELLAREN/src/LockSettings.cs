/// <summary>
/// Settings handed to IConfigurable lock and semaphore instances.
/// </summary>
internal class LockSettings
{
    public string LockName { get; set; }
    public string Configuration { get; set; }
    public int? DatabaseId { get; set; }
    public int? MaxConnectionsCount { get; set; }
}
