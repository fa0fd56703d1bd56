/*
 * Application entry contract: a Run method, an application-level resource tree, and an Exited
 * event that carries an int value.
 */
using System;
using Foundation.Common;
using Foundation.Sdk.Composition.Resources;

namespace Foundation.Sdk
{
    public interface IApplication
    {
        event EventHandler<ValueEventArgs<int>> Exited;
        IModuleResource Resources { get; }
        void Run();
    }
}
