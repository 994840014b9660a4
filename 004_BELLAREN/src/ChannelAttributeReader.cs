/*
 * Finds a command's channel from attributes on its runtime type. TryGet picks the queue lookup or
 * the HTTP lookup by the requested descriptor type, and each lookup builds a descriptor from the
 * attribute's queue name or route.
 */
using System;
using System.Linq;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.CommandGateway;

internal class ChannelAttributeReader : BELLAREN.Infrastructure.CommandGateway.ChannelResolvers.IChannelAttributeReader
{
    #region IChannelAttributeReader

    /// <summary>
    /// Returns false with a null channel for any descriptor type other than Queue or Http, and also
    /// when the requested attribute is absent.
    /// </summary>
    public bool TryGet(ChannelDescriptorType type, ICommandDto command, out ChannelDescriptor channel)
    {
        channel = null;
    
        var t = command.GetType();
        switch (type)
        {
            case ChannelDescriptorType.Queue:
                return RetrieveQueueChannelType(t, out channel);
            case ChannelDescriptorType.Http:
                return HttpChannelType(t, out channel);
            default:
                return false;
        }
    }

    private static bool HttpChannelType(Type type, out ChannelDescriptor channel)
    {
        channel = null;
        // Because true is passed, attributes inherited from base classes count too, and only the
        // first match is used.
        var attribute = type.GetCustomAttributes(typeof(HttpCommandAttribute), true).FirstOrDefault() as HttpCommandAttribute;
        if (attribute != null)
        {
            channel = new ChannelDescriptor(ChannelDescriptorType.Http, attribute.Route);
        }
        return channel != null;
    }

    private static bool RetrieveQueueChannelType(Type type, out ChannelDescriptor channel)
    {
        channel = null;
        var attribute = type.GetCustomAttributes(typeof(QueueCommandAttribute), true).FirstOrDefault() as QueueCommandAttribute;
        if (attribute != null)
        {
            channel = new ChannelDescriptor(ChannelDescriptorType.Queue, attribute.QueueName);
        }
        return channel != null;
    }

    #endregion IChannelAttributeReader
}
