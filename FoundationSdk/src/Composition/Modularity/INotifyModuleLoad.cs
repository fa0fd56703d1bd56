/*
 * Events for a module being loaded or unloaded, each carrying the affected module's info as its
 * value.
 */
using System;
using Foundation.Common;

namespace Foundation.Sdk.Composition.Modularity
{
    public interface INotifyModuleLoad
    {
        event EventHandler<ValueEventArgs<IApplicationModuleInfo>> ModuleLoaded;
        event EventHandler<ValueEventArgs<IApplicationModuleInfo>> ModuleUnloaded;
    }
}
