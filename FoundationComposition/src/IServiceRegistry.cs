/*
 * Resolution surface that fetches one instance or all instances of a service type, or checks
 * whether that type is registered.
 */
using System;
using System.Collections.Generic;

using Foundation.Composition.Internal;

namespace Foundation.Composition
{
    public interface IServiceRegistry
    {
        IEnumerable<object> GetAllInstances(Type serviceType);

        object GetInstance(Type serviceType);

        bool IsRegistered(Type serviceType);
    }
}
