/*
 * Builds three kinds of transaction log records: one for a command, one for a set of repository
 * entity types and one for a message. The command and repository records copy the transaction and
 * command ids, date, owner, queue and subject and user ids from the current command context, and
 * stamp the current UTC time. The message record holds only the serialized body, the type name and
 * the host. The host URL is resolved once in the constructor and shared by every record the
 * instance builds.
 */
using BELLAREN.AppCommon.Transactions.Client;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.CommandGateway;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

internal class TransactionLogBuilder : ITransactionLogBuilder
{
    private static readonly ILogger _logger = LogManager.Get(command.Commands + command.CommandTransactionConmmon + command.Common + command.Heartbeat);

    private readonly string _host;
    private readonly IClock _clock;
    private readonly IDataSerializer _serializer;
    private readonly ICommandContext _commandContext;
    private readonly IServiceNameResolver _serviceNameResolver;
    private readonly ICommandServiceNameResolver _commandServiceNameResolver;

    public TransactionLogBuilder(
        IClock clock,
        IDataSerializer transactionQueueDescriptorSerializer,
        ICommandContext commandContext,
        IServiceDiscovery serviceDiscovery,
        IServiceNameResolver serviceNameResolver,
        ICommandServiceNameResolver commandServiceNameResolver)
    {
        _clock = clock;
        _serializer = transactionQueueDescriptorSerializer;
        _commandContext = commandContext;
        _serviceNameResolver = serviceNameResolver;
        _commandServiceNameResolver = commandServiceNameResolver;
        // ResolveHost reads _serviceNameResolver, so it must run after that field is assigned; a
        // lookup failure leaves _host null instead of failing construction.
        _host = ResolveHost(serviceDiscovery);
    }

    public CommandTransactionLog Build(ICommandDto dto)
    {
        var tlog = new CommandTransactionLog
        {
            DataUtworzenia = _clock.UtcNow,

            TransactionId = _commandContext.TransactionId,
            TransactionDate = _commandContext.TransactionDate?.ToString(dataFormats.DateTime),
            TransactionOwner = _commandContext.TransactionOwner,
            TransactionQueue = _commandContext.TransactionQueue,

            IdPodmiotWlascicielBiznesowy = _commandContext.PodmiotId,

            TransactionCommandFullType = dto.GetType().AssemblyQualifiedName,
            TransactionCommandServiceName = _commandServiceNameResolver.GetServiceName(dto),

            CommandId = _commandContext.CommandId,

            PodmiotId = _commandContext.PodmiotId,
            UzytkownikId = _commandContext.UzytkownikId,

            Host = _host,
        };

        return tlog;
    }

    public RepositoriesTransactionLog Build(IList<Type> entityTypes)
    {
        var tlog = new RepositoriesTransactionLog()
        {
            DataUtworzenia = _clock.UtcNow,

            TransactionId = _commandContext.TransactionId,
            TransactionDate = _commandContext.TransactionDate?.ToString(dataFormats.DateTime),

            TransactionOwner = _commandContext.TransactionOwner,
            TransactionQueue = _commandContext.TransactionQueue,

            IdPodmiotWlascicielBiznesowy = _commandContext.PodmiotId,
            
            TransactionEntityFullType = entityTypes.Select(type => type.AssemblyQualifiedName).ToList(),
            TransactionCommandServiceName = _serviceNameResolver.ServiceName,

            CommandId = _commandContext.CommandId,

            PodmiotId = _commandContext.PodmiotId,
            UzytkownikId = _commandContext.UzytkownikId,

            Host = _host,
        };

        return tlog;
    }

    public MessageTransactionLog Build(IMessage message)
    {
        var tlog = new MessageTransactionLog
        {
            Body = _serializer.Serialize(message),
            FullType = message.GetType().AssemblyQualifiedName,
            Host = _host,
        };

        return tlog;
    }

    private string ResolveHost(IServiceDiscovery serviceDiscovery)
    {
        string result = null;

        if (_serviceNameResolver.ServiceName != null)
        {
            // Any exception from discovery is swallowed. A null service name, a missing descriptor
            // or a blank URL all end in the error log below and a null host.
            try
            {
                result = serviceDiscovery
                    .GetServiceDescriptor(_serviceNameResolver.ServiceName)?
                    .HttpUrl;
            }
            catch
            {
            }
        }

        if (string.IsNullOrWhiteSpace(result))
        {
            _logger.Error(log.RetrieveServiceUrlFailed, _serviceNameResolver.ServiceName);
        }

        return result;
    }
}
