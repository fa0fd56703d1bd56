/*
 * Fans callbacks out to connected client channels, each stored with the caller identity it was
 * added with. AddTarget and RemoveTarget change the set under one lock, and raise
 * ClientConnectionChanged only when the set goes from empty to one target (true) or from one
 * target to empty (false). Sending copies the matching channels under the lock, then calls each
 * one outside it, so a channel that throws raises BroadcastException while the rest still receive
 * the callback.
 */
namespace Foundation.Rpc.Server.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Foundation.Annotations;
    using Foundation.Common;

    internal sealed class CallbackChannelBroadcaster : ICallbackChannel, ICallbackTargetChannel, IServiceClientCommunicationInfo
    {
        private readonly IDictionary<ICallbackChannel, ICallerIdentity>  _callbackCollection;
        private readonly object _syncRoot;

        public CallbackChannelBroadcaster()
        {
            _callbackCollection = new Dictionary<ICallbackChannel, ICallerIdentity>();
            _syncRoot = new object();
        }

        public event EventHandler<BroadcastExceptionEventArgs>? BroadcastException;

        public event EventHandler<ValueEventArgs<bool>>? ClientConnectionChanged;

        public bool AddTarget(ICallbackChannel target, ICallerIdentity callerIdentity)
        {
            Check.NotNull(target, nameof(target));

            bool added = false;
            bool isFirstClientConnected = false;
            lock (_syncRoot)
            {
                // A target already present is not added again, its stored identity is kept, and
                // the method returns false.
                if (!_callbackCollection.ContainsKey(target))
                {
                    _callbackCollection.Add(target, callerIdentity);

                    added = true;
                    isFirstClientConnected = added && _callbackCollection.Count == 1;
                }
            }

            // The event is raised after the lock is released, so handlers run without holding it.
            if (isFirstClientConnected)
            {
                ClientConnectionChanged?.Invoke(this, new ValueEventArgs<bool>(true));
            }

            return added;
        }

        public bool RemoveTarget(ICallbackChannel target)
        {
            Check.NotNull(target, nameof(target));

            bool isLastClientRemoved = false;
            bool removed = false;

            lock (_syncRoot)
            {
                removed = _callbackCollection.Remove(target);
                isLastClientRemoved = removed && _callbackCollection.Count == 0;
            }

            if (isLastClientRemoved)
            {
                ClientConnectionChanged?.Invoke(this, new ValueEventArgs<bool>(false));
            }

            return removed;
        }

        public void SendCallback(Callback callback)
        {
            ExecuteSendCallback(events => events.SendCallback(callback), target => true);
        }

        public void SendCallback(ICallerIdentity callerIdentity, Callback callback)
        {
            // Every channel whose stored identity equals callerIdentity receives the callback, so
            // a caller with several channels gets it on each of them.
            ExecuteSendCallback(events => events.SendCallback(callback), target => target.Equals(callerIdentity));
        }

        private void ExecuteSendCallback(Action<ICallbackChannel> callback, Predicate<ICallerIdentity> sendIf)
        {
            ICallbackChannel[] callbackChannels;
            lock (_syncRoot)
            {
                // ToArray takes a snapshot, so targets added or removed during the sends don't
                // affect this loop, and no channel is called while the lock is held.
                callbackChannels = _callbackCollection.Where(x => sendIf(x.Value))
                                                           .Select(x => x.Key)
                                                           .ToArray();
            }

            foreach (var callbackChannel in callbackChannels)
            {
                try
                {
                    callback(callbackChannel);
                }
                catch (Exception ex)
                {
                    // The exception is reported, not rethrown, and the failing channel stays
                    // registered.
                    BroadcastException?.Invoke(this, new BroadcastExceptionEventArgs(callbackChannel, ex));
                }
            }
        }
    }
}
