/*
 * Exposes one ResourcesChanged event whose add and remove accessors update the handler field
 * without locks, and a method that raises it with this object as sender.
 */
using System;
using System.Threading;
using Foundation.Sdk.Composition.Resources;

namespace Foundation.Sdk.Presentation.Resources
{
    internal sealed class NotifyApplicationResourcesChanged : INotifyApplicationResourcesChanged
    {
        private EventHandler? resourcesChanged;
        public event EventHandler? ResourcesChanged
        {
            add
            {
                EventHandler? handler = resourcesChanged;
                EventHandler? comparand;
                // Builds the new delegate from a snapshot and stores it only if the field still
                // holds that snapshot; if another thread changed it meanwhile, CompareExchange
                // returns the newer value and the loop retries from it.
                do
                {
                    comparand = handler;
                    EventHandler? value2 = (EventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange(ref resourcesChanged, value2, comparand);
                }
                while(handler != comparand);
            }
            remove
            {
                EventHandler? handler = resourcesChanged;
                EventHandler? comparand;
                do
                {
                    comparand = handler;
                    EventHandler? value2 = (EventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange(ref resourcesChanged, value2, comparand);
                }
                while(handler != comparand);
            }
        }

        public void RaiseResourcesChanged()
        {
            // The field is read once, so a concurrent removal of the last handler cannot make the
            // call hit null.
            resourcesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
