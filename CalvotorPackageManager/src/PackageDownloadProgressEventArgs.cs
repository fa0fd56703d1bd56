namespace Calvotor.PackageManager
{
    /// <summary>
    /// How far a package download has come, in percents.
    /// </summary>
    public sealed class PackageDownloadProgressEventArgs : PackageEventArgs
    {
        internal PackageDownloadProgressEventArgs(Package package, double progress)
            : base(package)
        {
            Progress = progress;
        }

        public double Progress { get; }
    }
}
