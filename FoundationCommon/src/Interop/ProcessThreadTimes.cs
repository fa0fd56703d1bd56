using System;

namespace Foundation.Common.Interop
{
    /// <summary>
    /// The times of a process, as the system reports them.
    /// </summary>
    public struct ProcessThreadTimes
    {
        internal long Create;
        internal long Exit;
        internal long Kernel;
        internal long User;

        /// <summary>
        /// When the process started, in UTC; it has been up since then.
        /// </summary>
        public DateTime UpTime => DateTime.FromFileTimeUtc(Create);

        public TimeSpan PrivilegedProcessorTime => new TimeSpan(Kernel);

        public TimeSpan UserProcessorTime => new TimeSpan(User);
    }
}
