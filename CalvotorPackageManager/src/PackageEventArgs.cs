using System;
using Foundation.Annotations;

namespace Calvotor.PackageManager
{
    /// <summary>
    /// Tells which package a package manager event is about.
    /// </summary>
    public class PackageEventArgs : EventArgs
    {
        public PackageEventArgs(Package package)
        {
            Package = Check.NotNull(package, nameof(package));
        }

        public Package Package { get; }
    }
}
