/*
 * Abstract data-contract base for messages, carrying command and transaction identifiers,
 * PodmiotId, UzytkownikId, a route, a subject and extra key-value pairs. Every member is virtual
 * and a data member, so all of them are serialized and subclasses can override any of them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BELLAREN.Infrastructure.Messaging
{
    /// <summary>
    /// Rozszerza obiekt wiadomości o informacje przydatne dla mechanizmu obsługi transakcji.
    /// </summary>
    [DataContract]
    public abstract class MessageBaseDto : IMessage
    {
        [DataMember]
        public virtual string CommandId { get; set; }

        [DataMember]
        public virtual string TransactionId { get; set; }

        [DataMember]
        public virtual string TransactionCommand { get; set; }

        [DataMember]
        public virtual string TransactionOwner { get; set; }

        [DataMember]
        public virtual string TransactionQueue { get; set; }

        [DataMember]
        public virtual string TransactionDate { get; set; }

        [DataMember]
        public virtual int? TransactionTimeout { get; set; }

        [DataMember]
        public virtual string PodmiotId { get; set; }

        [DataMember]
        public virtual string UzytkownikId { get; set; }

        [DataMember]
        public virtual string Route { get; set; }

        /// <summary>
        /// The getter always returns the runtime class name, so a subclass named OrderCreated gives
        /// "OrderCreated". The empty setter drops any assigned value, including one set during
        /// deserialization.
        /// </summary>
        [DataMember]
        public virtual string Subject { get => GetType().Name; set { } }

        [DataMember]
        public virtual KeyValuePair<string, string>[] AdditionalData { get; set; }
    }
}
