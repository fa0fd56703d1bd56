/*
 * Relays module load and unload notifications as events. Each Raise method invokes its handlers
 * synchronously, passing the mediator as sender and the module info wrapped in ValueEventArgs, and
 * does nothing when no handler is attached.
 */
using System;
using Foundation.Common;

namespace Foundation.Sdk.Composition.Modularity
{
    internal sealed class NotifyModuleLoadMediator : INotifyModuleLoad
    {
        public event EventHandler<ValueEventArgs<IApplicationModuleInfo>> ModuleLoaded;
        public event EventHandler<ValueEventArgs<IApplicationModuleInfo>> ModuleUnloaded;

        public void RaiseModuleLoaded(IApplicationModuleInfo module)
        {
            ModuleLoaded?.Invoke(this, new ValueEventArgs<IApplicationModuleInfo>(module));
        }

        public void RaiseModuleUnloaded(IApplicationModuleInfo module)
        {
            ModuleUnloaded?.Invoke(this, new ValueEventArgs<IApplicationModuleInfo>(module));
        }
    }
}
