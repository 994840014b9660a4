/*
 * Converts exceptions to and from JSON with Json.NET, using shared settings that allow non-public
 * default constructors and a resolver that can build objects through marked constructors.
 * Deserialize reads the text as the requested type, then parses the same text again to copy a
 * non-blank Message value onto the result through SetMessage, because Exception.Message has no
 * public setter for the deserializer to fill.
 */
using System;
using System.Collections.Concurrent;
using Bellaren.Core.Exceptions;
using BELLAREN.Core.CommandGateway.ExceptionSerializers;
using BELLAREN.Infrastructure.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace BELLAREN.Infrastructure.CommandGateway.ExceptionSerializers
{
    public class GeneralJsonExceptionSerializer : IExceptionSerializer
    {
        /// <summary>
        /// Static, so every instance and every call share one resolver and its per-type constructor
        /// cache; Serialize and Deserialize use the same settings.
        /// </summary>
        private static readonly JsonSerializerSettings serializerSettings =
            new JsonSerializerSettings
            {
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                ContractResolver    = new PrivateConstructorContractResolver()
            };

        public virtual Exception Deserialize(string serializedException, Type strictType)
        {
            // The as cast yields null when the result is not an Exception, and that null is
            // returned unchanged.
            var exception = JsonConvert.DeserializeObject(serializedException, strictType, serializerSettings) as Exception;

            RestoreMessageFromJson(serializedException, exception);

            return exception;
        }

        private static void RestoreMessageFromJson(string serializedException, Exception exception)
        {
            if (exception is null)
            {
                return;
            }

            var json = Newtonsoft.Json.Linq.JObject.Parse(serializedException);
            // nameof gives the literal "Message", and the case-insensitive lookup also matches
            // keys such as "message"; a missing key, a JSON null or a blank value leaves the
            // deserialized message in place.
            if (!json.TryGetValue(nameof(exception.Message), StringComparison.InvariantCultureIgnoreCase, out var message))
            {
                return;
            }

            string restoredMessage = message.Value<string>();

            if (!string.IsNullOrWhiteSpace(restoredMessage))
            {
                exception.SetMessage(restoredMessage);
            }
        }

        public virtual string Serialize(Exception exception)
        {
            return JsonConvert.SerializeObject(exception, serializerSettings);
        }
    }
}
