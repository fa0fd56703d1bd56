/*
 * A built container is a resolvable node that exposes its options and can be disposed either
 * synchronously or asynchronously.
 */
using System;

using Foundation.Composition.Internal;

namespace Foundation.Composition
{
    public interface ICompositionContainer : 
        ICompositionNode, 
        IAsyncDisposable,
        IDisposable
    {
        CompositionContainerOptions Options { get; }
    }
}
