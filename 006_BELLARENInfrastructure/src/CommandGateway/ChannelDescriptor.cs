namespace BELLAREN.Infrastructure.CommandGateway
{
    /// <summary>
    /// Opis kanału
    /// </summary>
    public class ChannelDescriptor
    {
        /// <summary>
        /// Rodzaj kanału
        /// </summary>
        public ChannelDescriptorType Type { get; }

        /// <summary>
        /// Wartość key kanału
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// The value is a key whose meaning depends on Type, for example a queue name or an HTTP
        /// route.
        /// </summary>
        public ChannelDescriptor(ChannelDescriptorType type, string value)
        {
            Type = type;
            Value = value;
        }

        public ChannelDescriptor(ChannelDescriptorType type) : this(type, null)
        {
        }
    }
}
