/*
 * Event for application resource changes, plus a method that raises it on demand.
 */
using System;

namespace Foundation.Sdk.Composition.Resources
{
    public interface INotifyApplicationResourcesChanged
    {
        event EventHandler ResourcesChanged;

        void RaiseResourcesChanged();
    }
}
