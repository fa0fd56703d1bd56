using System;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    /// <summary>
    /// Exclusive use of a value; disposing gives it back.
    /// </summary>
    public interface IOwnership<out T> : IDisposable
    {
        T Owned { get; }
    }
}
