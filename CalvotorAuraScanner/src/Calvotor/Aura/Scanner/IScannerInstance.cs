using System;

namespace Calvotor.Aura.Scanner
{
    /// <summary>
    /// One engine scanner, used by one caller at a time and released by disposing it.
    /// </summary>
    internal interface IScannerInstance : IDisposable
    {
    }
}
