/*
 * Data-contract message that carries a command's full type name as a string and its body as raw
 * bytes, on top of the fields inherited from MessageBaseDto.
 */
using System.Runtime.Serialization;
using BELLAREN.Infrastructure.Messaging;

namespace BELLAREN.AppCommon.CommandGateway.ServiceChannels {
	[DataContract]
	public class ContextCommandMessageDto : MessageBaseDto {
		private string __commandFullType;

		private byte[] __body;

		[DataMember]
		public string CommandFullType {
			get { return __commandFullType; }
			set { __commandFullType = value; }
		}

		[DataMember]
		public byte[] Body {
			get { return __body; }
			set { __body = value; }
		}
	}
}
