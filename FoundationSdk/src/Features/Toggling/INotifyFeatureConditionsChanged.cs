/*
 * Single event signalling that feature conditions have changed.
 */
using System;

namespace Foundation.Sdk.Features.Toggling
{
    public interface INotifyFeatureConditionsChanged
    {
        event EventHandler ConditionsChanged;
    }
}
