namespace BELLAREN.DataNh.Core
{
    /// <summary>
    /// Marker of an assembly holding FluentNHibernate mappings; the session factory scans the
    /// assembly of every registered instance.
    /// </summary>
    public interface IModelNhMapping
    {
    }
}
