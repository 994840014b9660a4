using System.Runtime.Serialization;
using BELLAREN.Infrastructure.Messaging;

namespace BELLAREN.AppCommon.Events;

/// <summary>
/// Message carrying an event as its full type name plus a serialized body, so the receiver can
/// rebuild the event type.
/// </summary>
[DataContract]
public class ContextEventMessageDto : MessageBaseDto
{
    [DataMember]
    public string EventFullType { get; set; }

    [DataMember]
    public byte[] Body { get; set; }
}
