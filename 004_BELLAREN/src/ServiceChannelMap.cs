/*
 * Maps each channel descriptor type to the service channel class that handles it, and lookups use
 * the descriptor type alone.
 */
using BELLAREN.Infrastructure.CommandGateway.ServiceChannels;
using System;
using System.Collections.Generic;

internal class ServiceChannelMap : IServiceChannelMap
{
    #region Atrybuty

    private Dictionary<BELLAREN.Infrastructure.CommandGateway.ChannelDescriptorType, Type> dictionary = new Dictionary<BELLAREN.Infrastructure.CommandGateway.ChannelDescriptorType, Type>();

    #endregion Atrybuty

    #region IServiceChannelMap

    public void RegisterServiceChannel<TServiceChannel>(BELLAREN.Infrastructure.CommandGateway.ChannelDescriptorType type) where TServiceChannel : IServiceChannel
    {
        // Registering the same descriptor type again replaces the previous class.
        dictionary[type] = typeof(TServiceChannel);
    }

    /// <summary>
    /// Only the descriptor's Type is used as the key, and its name plays no part in choosing a
    /// class.
    /// </summary>
    public Type GetServiceChannelType(BELLAREN.Infrastructure.CommandGateway.ChannelDescriptor channelDescriptor)
    {
        if (channelDescriptor == null)
        {
            throw new ArgumentNullException(nameof(channelDescriptor));
        }

        Type result = null;

        // Returns null for an unregistered type, which the channel manager turns into an
        // exception.
        if (dictionary.ContainsKey(channelDescriptor.Type))
        {
            result = dictionary[channelDescriptor.Type];
        }
        return result;
    }

    #endregion IServiceChannelMap
}
