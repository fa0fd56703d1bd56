/*
 * Keeps the logging service's debug logging in step with diagnostic sessions: it is switched on
 * while any provider reports an enabled session and switched off otherwise, but only while the
 * engine is operational. Initialize, each provider change and the engine becoming operational all
 * enqueue a re-evaluation on a private task queue instead of doing the work inside the event
 * handler. Both dispose paths unsubscribe from every event and then release the queue's ownership
 * token.
 */
using Calvotor.Abstractions.Engine;
using Calvotor.Aura.Communicator.Services;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Sdk.Diagnostics;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvotor.Aura.Manager.Logging
{

internal class LoggingService : IContainerScopeService, IDisposable, IAsyncDisposable
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    private readonly IReadOnlyCollection<IDiagnosticSessionStateProvider> _diagnosticSessionStateProviders;
    private readonly ILoggingService _loggingService;
    private readonly IEngineManager _engineManager;
    private readonly ITaskQueue _taskQueue;
    private readonly ITaskQueueOwnershipToken _taskQueueOwnershipToken;

    public LoggingService(IEnumerable<IDiagnosticSessionStateProvider> diagnosticSessionStateProviders, ILoggingService loggingService, IEngineManager engineManager)
    {
        Check.NotNull(diagnosticSessionStateProviders, nameof(diagnosticSessionStateProviders));
        Check.NotNull(loggingService, nameof(loggingService));
        Check.NotNull(engineManager, nameof(engineManager));
        // Materialised once, so Initialize, both dispose paths and every update walk the same set
        // of providers.
        _diagnosticSessionStateProviders = diagnosticSessionStateProviders.ToReadOnlyCollection();
        _loggingService = loggingService;
        _engineManager = engineManager;
        // Only the ownership token is disposed later; the queue itself is not disposed directly.
        _taskQueue = TaskQueueFactory.CreateWithLogging(nameof(LoggingService), out _taskQueueOwnershipToken);
    }

    public void Initialize()
    {
        foreach (IDiagnosticSessionStateProvider diagnosticSessionStateProvider in _diagnosticSessionStateProviders)
        {
            // Subscribing before the initial update is queued means a change arriving right after
            // that first check still queues another pass.
            diagnosticSessionStateProvider.IsDiagnisticSessionEnabledChanged += HandleIsDiagnisticSessionEnabledChanged;
        }

        _engineManager.StateChanged += HandleEngineStateChanged;
        // Initial evaluation covers a session that is already enabled, or an engine that is
        // already operational, before any event fires.
        _taskQueue.WithOperationName(nameof(Initialize)).Enqueue(UpdateDebugLogging);
    }

    public void Dispose()
    {
        foreach (IDiagnosticSessionStateProvider diagnosticSessionStateProvider in _diagnosticSessionStateProviders)
        {
            diagnosticSessionStateProvider.IsDiagnisticSessionEnabledChanged -= HandleIsDiagnisticSessionEnabledChanged;
        }

        // Handlers are removed before the token is released, so no further event enqueues work
        // onto a queue that has already been given up.
        _engineManager.StateChanged -= HandleEngineStateChanged;
        _taskQueueOwnershipToken.Dispose();
    }

    public async ValueTask DisposeAsync()
    {
        foreach (IDiagnosticSessionStateProvider diagnosticSessionStateProvider in _diagnosticSessionStateProviders)
        {
            diagnosticSessionStateProvider.IsDiagnisticSessionEnabledChanged -= HandleIsDiagnisticSessionEnabledChanged;
        }

        _engineManager.StateChanged -= HandleEngineStateChanged;
        await _taskQueueOwnershipToken.DisposeAsync().ConfigureAwait(continueOnCapturedContext: false);
    }

    private void HandleIsDiagnisticSessionEnabledChanged(object sender, EventArgs e)
    {
        _taskQueue.WithOperationName(nameof(HandleIsDiagnisticSessionEnabledChanged)).Enqueue(UpdateDebugLogging);
    }

    private void HandleEngineStateChanged(object sender, ValueChangedEventArgs<EngineState> e)
    {
        // Only the change into Operational queues an update; in other states UpdateDebugLogging
        // would return early anyway.
        if (((ValueEventArgs<EngineState>)e).Value == EngineState.Operational)
        {
            _taskQueue.WithOperationName(nameof(HandleEngineStateChanged)).Enqueue(UpdateDebugLogging);
        }
    }

    private void UpdateDebugLogging()
    {
        // Changes made while the engine is not operational are dropped here; the later Operational
        // event queues a fresh pass that reads the current provider state.
        if (_engineManager.State != EngineState.Operational)
        {
            return;
        }

        try
        {
            // One enabled provider is enough; with zero providers, Any is false and debug logging
            // is disabled.
            if (_diagnosticSessionStateProviders.Any((IDiagnosticSessionStateProvider x) => x.IsDiagnisticSessionEnabled))
            {
                // A false result is only logged, with no retry; the next event triggers another
                // attempt.
                if (!_loggingService.EnableDebugLogging())
                {
                    Logger.Error("Failed to enable debug log.");
                }
            }
            else if (!_loggingService.DisableDebugLogging())
            {
                Logger.Error("Failed to disable debug log.");
            }
        }
        catch (EntryPointNotFoundException ex)
        {
            Logger.Error(ex, "Failed to toggle debug logging");
        }
    }
}

}
