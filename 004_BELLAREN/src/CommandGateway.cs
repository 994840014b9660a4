/*
 * Routes a command to a service channel. The channel resolver picks a descriptor from the current
 * command id and the command, the channel manager turns that descriptor into a channel, and the
 * command goes out through it. Send runs the pre-send interceptors with the container scope before
 * sending, while SendAndReceive skips them and returns the channel's typed response.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.CommandGateway.ChannelResolvers;
using BELLAREN.Infrastructure.CommandGateway.Interceptors;
using BELLAREN.Infrastructure.CommandGateway.ServiceChannels;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;

									
internal class CommandGateway : ICommandGateway {
	private static readonly ILogger Logger = LogManager.Get(StringTable.GetString(20823));

	private IChannelResolver channelResolver;
	private IServiceChannelManager serviceChannelManager;
	private readonly
		IContext context;
	private readonly
		ICommandContext commandContext;
	private readonly
		IContainerScope containerScope;
	private readonly
		ICommandGatewayInterceptors interceptors;

	public CommandGateway(IChannelResolver resolver, IServiceChannelManager serviceChannelManager, IContext context, ICommandContext commandContext, IContainerScope containerScope, ICommandGatewayInterceptors interceptors) {
		channelResolver = resolver;
		this.serviceChannelManager = serviceChannelManager;
		this.context = context;
		this.commandContext = commandContext;
		this.containerScope = containerScope;
		this.interceptors = interceptors;
	}

	public async Task Send(ICommandDto cmd) {
		var serviceChannel = GetServiceChannel(cmd);

		// Interceptors run after the channel is resolved, so they get the concrete channel along
		// with the command.
		await interceptors.PreSend(containerScope, serviceChannel, cmd);
		
		await serviceChannel.Send(cmd);
	}

	private IServiceChannel GetServiceChannel(ICommandDto cmd) {
		// Both failure cases throw ArgumentNullException, so a command with no route fails before
		// any interceptor runs.
		var channelDescriptor = channelResolver.ResolveChannel(commandContext.CommandId, cmd);

		if(channelDescriptor == null) {
			throw new ArgumentNullException(StringTable.GetString(20753));
		}

		var channel = serviceChannelManager.GetServiceChannel(channelDescriptor);

		if(channel == null) {
			throw new ArgumentNullException(StringTable.GetString(20799));
		}

		return channel;
	}

	public Task<TResponse> SendAndReceive<TResponse>(ICommandDto cmd) {
		return GetServiceChannel(cmd).SendAndReceive<TResponse>(cmd);
	}
}
