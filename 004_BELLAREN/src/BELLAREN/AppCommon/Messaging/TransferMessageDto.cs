using BELLAREN.Infrastructure.Messaging;
using System;
using System.Runtime.Serialization;

namespace BELLAREN.AppCommon.Messaging
{
	/// <summary>Wiadomość przekazywana na kolejkę.</summary>
	/// <typeparam name="TBody">Typ ciała wiadomości.</typeparam>
	[DataContract]
	public class TransferMessageDto<TBody>
	{
		/// <summary>Indetyfikator wiadomości.</summary>
		[DataMember]
		public string Id { get; set; }
		/// <summary>Nazwa wiadomości.</summary>
		[DataMember]
		public string Name { get; set; }
		/// <summary>Pełny typ wiadomości.</summary>
		[DataMember]
		public string FullType { get; set; }
		/// <summary>Identyfikator klienta.</summary>
		[DataMember]
		public string PodmiotId { get; set; }
		/// <summary>Indetyfikator żądania.</summary>
		[DataMember]
		public string CommandId { get; set; }
		/// <summary>Data i czas wystąpienia.</summary>
		[DataMember]
		public DateTime Timestamp { get; set; }
		/// <summary>Ciało wiadomości.</summary>
		[DataMember]
		public TBody Body { get; set; }
		/// <summary>
		/// Carries the route of the source message.
		/// </summary>
		[DataMember]
		public string Route { get; set; }

		/// <summary>
		/// Parameterless constructor for serializers that create the object first and then fill in
		/// its members.
		/// </summary>
		public TransferMessageDto()
		{
		}

		/// <summary>Inicjuje wiadomość przekazywaną.</summary>
		/// <param name="msg">Wiadomość.</param>
		public TransferMessageDto(IMessage msg)
		{
			this.CommandId = msg.CommandId;
			// The assembly-qualified name lets a receiver load the exact CLR type; renaming or
			// moving the type or its assembly breaks that lookup.
			this.FullType = msg.GetType().AssemblyQualifiedName;
			this.Name = msg.GetType().Name;
			// Every wrap gets a new Id, so wrapping the same message twice gives two different
			// Ids.
			this.Id = Guid.NewGuid().ToString("N");
			this.Route = msg.Route;
			// Timestamp and Body are not set here and keep their default values until the caller
			// assigns them.
			this.PodmiotId = msg.PodmiotId;
		}
	}
}
