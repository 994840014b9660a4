/*
 * Builds message pipes from a pipe settings section and runs them as a startup module. StartAsync
 * reads the settings file and creates one or more replicas per configured entry. For each replica
 * it resolves a pipe factory from the container, creates the pipe and initializes it with its
 * replica number. RunAsync then starts the collected pipes in list order, and DisposeImpl disposes
 * and clears them, so StartAsync has to run before RunAsync has anything to start.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.AppCommon.Messaging.Streams;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Messaging.Streams;
using Microsoft.Extensions.Configuration;
using setti = BELLAREN.AppCommon.Resources.Settings;

internal class MessagePipeStartupModule : StartupModuleBase
{
    
    static ILogger _logger = LogManager.Get(setti.nameof_MessagePipeHost);               
    /// <summary>
    /// Filled by StartAsync, started in order by RunAsync, and disposed and cleared by DisposeImpl.
    /// </summary>
    List<IMessagesPipe> _pipeList = new List<IMessagesPipe>();

    public override void DisposeImpl()
    {
        if (_pipeList?.Count > 0)
        {
            foreach (var item in _pipeList)
            {
                item.Dispose();
            }
            _pipeList?.Clear();
        }
    }

    public override string Name => setti.MessagePipeHost;        

    public override async Task RunAsync(IStartupContext context)
    {
        _logger.Trace(setti.processstart_MessagePipeHost_RunAsync);
        _logger.Trace(setti.pipeCountByThreads, _pipeList?.Count ?? 0);
        if (_pipeList?.Count > 0)
        {
            foreach (var item in _pipeList)
            {
                _logger.Trace(setti.pipeStartloop_MessagePipeHost_RunAsync, item.Key);
                // Pipes start one after another, each Start awaited before the next, so an
                // exception from one Start leaves the later pipes unstarted.
                await item.Start();
                _logger.Trace(setti.pipeEndloop_MessagePipeHost_RunAsync, item.Key);
            }
        }
        _logger.Trace(setti.processend_MessagePipeHost_RunAsync);
    }

    public override Task StartAsync(IStartupContext context)
    {
        _logger.Trace(setti.startAsync_MessagePipeHost);
        var appSettingsFile = BellarenConfigurationBuilder.Build(setti.MessagePipeHostAppsettingsStooped);

        #region Read pipeSettings section
        // A missing section makes the binder return null, which the Count check treats the same as
        // an empty list.
        var pipeSettings = appSettingsFile.GetSection(setti.MessagePipeHostPipeSettings).Get<List<MessagePipeConfiguration>>();
        if (pipeSettings?.Count > 0)
        {
            _logger.Trace(setti.wasReadPipeCount, pipeSettings.Count);
            foreach (var pipeType in pipeSettings)
            {
                // Replicas of zero, negative or one all become one, so each entry yields at least
                // one pipe; for example, Replicas 3 creates pipes with replica numbers 0, 1 and 2.
                if (pipeType.Replicas <= 1)
                {
                    pipeType.Replicas = 1;
                }
                for (var i = 0; i < pipeType.Replicas; i++)
                {
                    CreatePipeByType(context, pipeType, i);
                }
            }
        }
        else
            _logger.Trace(setti.pipeSettingsNotFound);
        #endregion

        return Task.CompletedTask;
    }

    private void CreatePipeByType(IStartupContext context, MessagePipeConfiguration pipeType, int replicaNumber)
    {
        Type pipeTypeOb = null;
        if (!string.IsNullOrWhiteSpace(pipeType.Factory))
        {
            // Type.GetType returns null for a name it cannot resolve, so an unknown factory name
            // falls back to MessagesPipeFactory just like an empty one.
            pipeTypeOb = Type.GetType(pipeType.Factory);
        }
        //Пробуем взять родительский тип
        if(pipeTypeOb == null)
        {
            pipeTypeOb = typeof(MessagesPipeFactory);                
        }

        _logger.Trace(setti.tryResolvePipeType, pipeTypeOb.FullName, pipeType.Key, replicaNumber);
        // If resolution yields nothing implementing IMessagesPipeFactory, the entry is only logged
        // as a warning and no pipe is added.
        if (context.Container.Resolve(pipeTypeOb) is IMessagesPipeFactory pipeService)
        {
            _logger.Trace(setti.pipeTypeWasResolved, pipeTypeOb.FullName, pipeType.Key, replicaNumber);
            var pipeInstance = pipeService.CreatePipe(pipeType);
            _logger.Trace(setti.pipeInstanceWasCreated, pipeTypeOb.FullName, pipeType.Key, replicaNumber);
            pipeInstance.Initialize(pipeType, replicaNumber);
            _logger.Trace(setti.pipeInstanceWasInitialized, pipeTypeOb.FullName, pipeType.Key, replicaNumber);
            _pipeList.Add(pipeInstance);
        }
        else
            _logger.Warn(setti.resolvePipeTypeError, pipeTypeOb.FullName, pipeType.Key, replicaNumber);
    }
}
