using System;

namespace Foundation.Installer.Bootstrapper.Services
{
    /// <summary>
    /// Keeps a second installer of the product from running at the same time; released when
    /// disposed.
    /// </summary>
    internal interface ISingleInstanceScope : IDisposable
    {
        bool TryCapture();
    }
}
