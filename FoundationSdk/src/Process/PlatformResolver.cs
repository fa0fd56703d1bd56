/*
 * Reports the platform as X64 when the current process is 64-bit, and X86 otherwise.
 */
using System;

namespace Foundation.Sdk.Process
{
    public class PlatformResolver : IPlatformResolver
    {
        private readonly Platform _platform;
        public Platform Platform => _platform;

        public PlatformResolver()
        {
            _platform = Environment.Is64BitProcess ? Platform.X64 : Platform.X86;
        }
    }
}
