namespace BELLAREN.AppCommon.Queues
{
    public interface IOptionsBuilder
    {
        /// <summary>
        /// Retrieves the underlying target of this builder object.
        /// </summary>
        object Target { get; }
    }

    /// <summary>
    /// Covariant in T, so a builder of a derived options type can be used where a builder of a base
    /// type is expected.
    /// </summary>
    public interface IOptionsBuilder<out T> : IOptionsBuilder
    {
        T Build();
    }
}
