/*
 * Supplies extra string key/value pairs for messages as an array.
 */
using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Messaging;

public interface IAdditionalDataMessageProvider
{
    KeyValuePair<string, string>[] Get();
}
