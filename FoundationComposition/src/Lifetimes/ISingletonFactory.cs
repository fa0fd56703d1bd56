/*
 * Returns a T together with a disposable life token through an out parameter.
 */
using System;

using Foundation.Composition.Internal;

namespace Foundation.Composition.Lifetimes
{
    public interface ISingletonFactory<out T> where T : class
    {
        T GetOrCreate(out IDisposable lifeToken);
    }
}
