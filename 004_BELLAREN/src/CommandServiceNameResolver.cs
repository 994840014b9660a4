/*
 * Maps a command's runtime type to a service name and caches the result per type in a concurrent
 * dictionary. On a miss it scans the command's assembly for types implementing
 * ICommandsServiceName whose namespace is a prefix of the command's namespace. It picks the match
 * with the longest namespace, creates it through its parameterless constructor and returns its
 * Name. If no type matches, or the created instance is null, it throws.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.CommandGateway;
using BELLAREN.Infrastructure.Commands;

internal class CommandServiceNameResolver : ICommandServiceNameResolver {
	private readonly
		ConcurrentDictionary<Type, string> serviceNameCache = new ConcurrentDictionary<Type, string>();

	public string GetServiceName(ICommandDto cmd) {
									// check if the command-type is in the cache
									var serviceName = GetCachedServiceName(cmd);

									// if not, then discover the service-name:
									
									if(string.IsNullOrEmpty(serviceName)) {
										// discover:
										serviceName = DiscoverServiceName(cmd);
										// and cache:
										CacheServiceName(cmd, serviceName);
									}

									return serviceName;
	}

	private string DiscoverServiceName(ICommandDto cmd) {
									// discover a type that implements the ICommandsServiceName in the namespace of the
									// command or in one of its parent namespaces
									var commandServiceNameType = FindServiceNameType(cmd);

									if(commandServiceNameType == null) {
										var message = StringTable.GetString(22607) + cmd.GetType().Assembly.FullName;

										throw new Exception(message);
									}

									var serviceName = CreateServiceName(commandServiceNameType);

									if(serviceName == null) {
										var message = StringTable.GetString(22687);

										throw new ArgumentNullException(message);
									}

									return serviceName.Name;
	}

	private ICommandsServiceName CreateServiceName(Type type) {
		return (ICommandsServiceName) Activator.CreateInstance(type);
	}

	private Type FindServiceNameType(ICommandDto cmd) {
		var libraryCommandSignalrServicesFullName = typeof(ICommandsServiceName);

		var requestAssemblyNamespace = cmd.GetType().Namespace;

		// Example: for a command in A.B.C, matching types in A.B and in A both qualify, and
		// ordering by namespace length descending picks the one in A.B.
		return cmd.GetType()
					.Assembly
					.GetTypes()
					.Where(x => libraryCommandSignalrServicesFullName.IsAssignableFrom(x) &&
								requestAssemblyNamespace.StartsWith(x.Namespace)).OrderByDescending(x => x.Namespace.Length).FirstOrDefault();
	}

	private void CacheServiceName(ICommandDto cmd, string serviceName) {
		var cacheServiceName = serviceName;

		if(cmd != null) {
			// AddOrUpdate overwrites on a race, so two threads that discover the same type at once
			// both succeed and the last write wins.
			serviceNameCache.AddOrUpdate(cmd.GetType(), cacheServiceName,
							(key, existingValue) => { return cacheServiceName; });
		}
	}

	private string GetCachedServiceName(ICommandDto cmd) {
		if(cmd != null) {
			var serviceName = default(string);
			var cmdType = cmd.GetType();

			if(serviceNameCache.TryGetValue(cmdType, out serviceName)) {
				return serviceName;
			}
		}

		return null;
	}
}
