/*
 * Contract for components that expose a Cleanup method alongside a CleanedUp event subscribers can
 * observe.
 */
using System;

namespace Foundation.Sdk.Composition
{
    public interface ICleanableComponent
    {
        event EventHandler CleanedUp;

        void Cleanup();
    }
}
