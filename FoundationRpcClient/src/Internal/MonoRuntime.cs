using System;

namespace Foundation.Rpc.Client.Internal
{
    /// <summary>
    /// Whether the process runs under Mono, whose WCF client differs from .NET's in ways the
    /// client side works around (see its users).
    /// </summary>
    internal static class MonoRuntime
    {
        public static bool IsRunning { get; } = Type.GetType("Mono.Runtime") != null;
    }
}
