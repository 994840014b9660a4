/*
 * Holds the key name used for the content type entry of a message context.
 */
namespace BELLAREN.Infrastructure.Messaging
{
    public class MessageContextProperties
    {
        public const string ContentType = "ContentType";
    }
}
