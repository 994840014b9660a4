namespace BELLAREN.Infrastructure.Queues
{
    /// <summary>
    /// A received queue message: the raw body and header lookup.
    /// </summary>
    public interface IQueueMessageContext
    {
        /// <summary>
        /// Body odebranej wiadomości
        /// </summary>
        byte[] Body { get; }

        /// <summary>
        /// Wartość nagłówka w wiadomości kolejkowej
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string GetValue(string key);
    }
}
