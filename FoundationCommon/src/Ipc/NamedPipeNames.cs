using System;
using System.Reflection;

namespace Foundation.Common.Ipc
{
    internal static class NamedPipeNames
    {
        /// <summary>
        /// The pipe of a server of this program, by its id.
        /// </summary>
        public static string For(string? serverId)
        {
            var program = Assembly.GetEntryAssembly()?.GetName().Name ?? AppDomain.CurrentDomain.FriendlyName;
            return $"{program}.{serverId ?? "Default"}.Ipc";
        }
    }
}
