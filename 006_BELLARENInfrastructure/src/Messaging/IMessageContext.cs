namespace BELLAREN.Infrastructure.Messaging
{
    /// <summary>
    /// A received message together with access to its properties.
    /// </summary>
    public interface IMessageContext
    {
        /// <summary>
        /// Odebrana wiadomość
        /// </summary>
        IMessage Message { get; }

        /// <summary>
        /// Wartość właściwości w wiadomości
        /// </summary>
        /// <param name="key">Nazwa właściwości</param>
        /// <returns>Wartość właściwości</returns>
        string GetValue(string key);
    }
}
