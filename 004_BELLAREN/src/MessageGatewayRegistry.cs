/*
 * Holds gateways by name. Register replaces any earlier gateway with the same name, so the last
 * registration wins, and Get returns null for a name that was never registered.
 */
using BELLAREN.Infrastructure.Messaging.Ports;
using System.Collections.Concurrent;

class MessageGatewayRegistry : IMessageGatewayRegistry
{
	private readonly ConcurrentDictionary<string, IMessageGateway> namedGateways = new ConcurrentDictionary<string, IMessageGateway>();

	public IMessageGateway Get(string name)
	{
		lock (namedGateways)
		{
			if (namedGateways.TryGetValue(name, out var result))
			{
				return result;
			}
		}

		return null;
	}

	public void Register(string name, IMessageGateway messageGateway)
	{
		lock (namedGateways)
		{
			namedGateways[name] = messageGateway;
		}
	}
}
