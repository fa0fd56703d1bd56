using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using NLog;

namespace Foundation.Diagnostics.NLog
{
    /// <summary>
    /// Static NLog shorthand for code without a logger of its own; events go to the logger named
    /// after the calling class.
    /// </summary>
    public static class Log
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Error(Exception exception, string message)
        {
            GetCallerLogger().Error(exception, message);
        }

        /// <summary>
        /// An async method runs in a compiler-made nested type; its declaring class names the
        /// logger.
        /// </summary>
        private static Logger GetCallerLogger()
        {
            var type = new StackFrame(2, false).GetMethod()?.DeclaringType;
            while (type?.DeclaringType != null && type.IsDefined(typeof(CompilerGeneratedAttribute), false))
            {
                type = type.DeclaringType;
            }

            return type == null ? LogManager.GetLogger(nameof(Log)) : LogManager.GetLogger(type.FullName);
        }
    }
}
