using System;
using Foundation.Annotations;
using NLog;

namespace Foundation.Common.Diagnostics
{
    /// <summary>
    /// Hands every exception that <see cref="ExceptionPolicy"/> catches or is given to the
    /// previewers and then to the registered handlers.
    /// </summary>
    public static class ExceptionManager
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();
        private static readonly object SyncRoot = new object();
        private static Action<ExceptionInfo>[] s_handlers = Array.Empty<Action<ExceptionInfo>>();

        /// <summary>
        /// Raised before the handlers run; a subscriber may cancel the handling.
        /// </summary>
        public static event EventHandler<PreviewExceptionEventArgs>? PreviewException;

        public static void AddExceptionHandler(Action<ExceptionInfo> handler)
        {
            Check.NotNull(handler, nameof(handler));

            lock (SyncRoot)
            {
                var handlers = new Action<ExceptionInfo>[s_handlers.Length + 1];
                s_handlers.CopyTo(handlers, 0);
                handlers[s_handlers.Length] = handler;
                s_handlers = handlers;
            }
        }

        /// <summary>
        /// Removes the last registration of the handler; an unknown handler is ignored.
        /// </summary>
        public static void RemoveExceptionHandler(Action<ExceptionInfo> handler)
        {
            Check.NotNull(handler, nameof(handler));

            lock (SyncRoot)
            {
                var index = Array.LastIndexOf(s_handlers, handler);
                if (index < 0)
                {
                    return;
                }

                var handlers = new Action<ExceptionInfo>[s_handlers.Length - 1];
                Array.Copy(s_handlers, 0, handlers, 0, index);
                Array.Copy(s_handlers, index + 1, handlers, index, s_handlers.Length - index - 1);
                s_handlers = handlers;
            }
        }

        /// <summary>
        /// Previews the exception and, unless a previewer cancels, passes it to each handler in the
        /// order they were added. A failing handler is logged and does not stop the others.
        /// </summary>
        public static void HandleException(ExceptionInfo info)
        {
            Check.NotNull(info, nameof(info));

            var args = new PreviewExceptionEventArgs(info);
            try
            {
                PreviewException?.Invoke(null, args);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception previewing failed.");
            }

            if (args.Cancel)
            {
                return;
            }

            foreach (var handler in s_handlers)
            {
                try
                {
                    handler(info);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Exception handler failed.");
                }
            }
        }
    }
}
