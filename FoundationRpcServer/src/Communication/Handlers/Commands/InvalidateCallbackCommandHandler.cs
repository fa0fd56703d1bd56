/*
 * Handles a client's request to have a callback of a given type sent again. If the callback
 * catalog already has a resolver for that type, a fresh callback is built and sent to the caller
 * at once; otherwise the caller is remembered under that type. When the catalog later raises
 * CallbackRegistered for the type and a resolver is found, every remembered caller receives a
 * callback and the pending entry is dropped. One lock guards the pending map together with the
 * catalog lookups, while sending happens outside it. Initialize subscribes to the catalog and
 * Dispose unsubscribes.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Command = Foundation.Rpc.Command;

namespace Foundation.Rpc.Server.Communication.Handlers.Commands
{
    internal class InvalidateCallbackCommandHandler : Handler<Command, Foundation.Rpc.Communication.Commands.InvalidateCallbackCommand>, ICommandHandler, IInitializable, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly ICallbackCatalog _callbackCatalog;
        private readonly ICallbackTargetChannel _callbackTargetChannel;
        private readonly object _lockObject = new object();
        /// <summary>
        /// Callback types without a resolver yet, mapped to the callers waiting for them; the
        /// HashSet means a caller asking twice before registration is notified once.
        /// </summary>
        private readonly Dictionary<Type, HashSet<ICallerIdentity>> _callerIdentGroups = new Dictionary<Type, HashSet<ICallerIdentity>>();

        public InvalidateCallbackCommandHandler(ICallbackCatalog callbackCatalog, ICallbackTargetChannel callbackTargetChannel)
        {
            Check.NotNull(callbackCatalog, nameof(callbackCatalog));
            Check.NotNull(callbackTargetChannel, nameof(callbackTargetChannel));

            _callbackCatalog = callbackCatalog;
            _callbackTargetChannel = callbackTargetChannel;
        }

        public void Initialize()
        {
            _callbackCatalog.CallbackRegistered += HandleCallbackRegistrationEvent;
        }

        public void Dispose()
        {
            _callbackCatalog.CallbackRegistered -= HandleCallbackRegistrationEvent;
        }

        public Task HandleAsync(Command command, ICallerIdentity callerIdentity)
        {
            var typedCommand = AsHandleable(command);

            Logger.Trace(CultureInfo.InvariantCulture, "Command:{0}", typedCommand.CallbackType.FullName);

            Func<Rpc.Callback> callbackResolver = null;

            // The lookup and the enqueue run under the same lock the registration handler takes,
            // so that handler never reads or removes a set while it is being filled.
            lock (_lockObject)
            {
                if (!_callbackCatalog.TryGetCallbackResolver(typedCommand.CallbackType, out callbackResolver))
                {
                    if (!_callerIdentGroups.TryGetValue(typedCommand.CallbackType, out var set))
                    {
                        _callerIdentGroups.Add(typedCommand.CallbackType, set = new HashSet<ICallerIdentity>());
                    }

                    set.Add(callerIdentity);

                    Logger.Trace(CultureInfo.InvariantCulture, "Enqueu:{0}", typedCommand.CallbackType.FullName);
                }
            }

            if (callbackResolver != null)
            {
                Logger.Trace(CultureInfo.InvariantCulture, "Send:{0}", typedCommand.CallbackType.FullName);

                // The resolver is invoked outside the lock, producing a new callback instance for
                // this caller.
                _callbackTargetChannel.SendCallback(callerIdentity, callbackResolver());
            }

            return Task.CompletedTask;
        }

        private void HandleCallbackRegistrationEvent(object sender, ValueEventArgs<Type> eventArgs)
        {
            HashSet<ICallerIdentity> callerIdentSet;
            Func<Rpc.Callback> callbackResolver = null;

            lock (_lockObject)
            {
                // The entry is removed only when a resolver is also found; if the event fires for
                // a type that still cannot be resolved, the waiting callers stay queued.
                if (_callerIdentGroups.TryGetValue(eventArgs.Value, out callerIdentSet)
                    && _callbackCatalog.TryGetCallbackResolver(eventArgs.Value, out callbackResolver))
                {
                    _callerIdentGroups.Remove(eventArgs.Value);
                }
            }

            // A non-null resolver means TryGetValue succeeded, because && skips the catalog lookup
            // otherwise, so callerIdentSet is set here; an event for a type nobody waits on sends
            // nothing.
            if (callbackResolver != null)
            {
                Logger.Trace(CultureInfo.InvariantCulture, "Send:{0}", eventArgs.Value.FullName);

                foreach (var identifier in callerIdentSet)
                {
                    // Each waiting caller gets its own callback from a separate resolver call; for
                    // example, three waiters mean three resolver invocations.
                    _callbackTargetChannel.SendCallback(identifier, callbackResolver());
                }
            }
        }
    }
}
