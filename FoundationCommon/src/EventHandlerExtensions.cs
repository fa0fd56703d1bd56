using System;
using System.Linq;
using System.Threading.Tasks;
using NLog;

namespace Foundation.Common
{
    /// <summary>
    /// Raises events so that a failing handler neither stops the other handlers nor reaches the
    /// code that raised the event: each handler runs on its own and its exception is logged.
    /// </summary>
    public static class EventHandlerExtensions
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Raises the event with <see cref="EventArgs.Empty"/>.
        /// </summary>
        public static void SafeInvoke(this EventHandler? handler, object sender)
        {
            handler.SafeInvoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the event, running every handler even when one throws.
        /// </summary>
        public static void SafeInvoke(this EventHandler? handler, object sender, EventArgs args)
        {
            if (handler == null)
                return;

            foreach (EventHandler single in handler.GetInvocationList())
            {
                try
                {
                    single(sender, args);
                }
                catch (Exception e)
                {
                    Report(e, single, null);
                }
            }
        }

        /// <summary>
        /// Raises the event, running every handler even when one throws.
        /// </summary>
        public static void SafeInvoke<TArgs>(this EventHandler<TArgs>? handler, object sender, TArgs args)
        {
            if (handler == null)
                return;

            foreach (EventHandler<TArgs> single in handler.GetInvocationList())
            {
                try
                {
                    single(sender, args);
                }
                catch (Exception e)
                {
                    Report(e, single, null);
                }
            }
        }

        /// <summary>
        /// Calls the handlers one after another until one sets <see cref="ChainEventArgs.Handeled"/>.
        /// </summary>
        public static void ChainInvoke<TArgs>(this EventHandler<TArgs>? handler, object sender, TArgs args)
            where TArgs : ChainEventArgs
        {
            if (handler == null)
                return;

            foreach (EventHandler<TArgs> single in handler.GetInvocationList())
            {
                single(sender, args);
                if (args.Handeled)
                    return;
            }
        }

        /// <summary>
        /// Raises the event with <paramref name="value"/> wrapped in <see cref="ValueEventArgs{T}"/>;
        /// a handler's exception reaches the caller.
        /// </summary>
        public static void Emit<T>(this EventHandler<ValueEventArgs<T>>? handler, object sender, T value)
        {
            handler?.Invoke(sender, new ValueEventArgs<T>(value));
        }

        /// <summary>
        /// Raises the event with <paramref name="value"/>; a handler's exception reaches the caller.
        /// </summary>
        public static void Emit<T>(this ValueEventHandler<T>? handler, object sender, T value)
        {
            handler?.Invoke(sender, new ValueEventArgs<T>(value));
        }

        /// <summary>
        /// Raises the event with <paramref name="value"/> wrapped in <see cref="ValueEventArgs{T}"/>.
        /// </summary>
        public static void SafeEmit<T>(this EventHandler<ValueEventArgs<T>>? handler, object sender, T value)
        {
            handler.SafeInvoke(sender, new ValueEventArgs<T>(value));
        }

        /// <summary>
        /// Raises the event with <paramref name="value"/>, running every handler even when one throws.
        /// </summary>
        public static void SafeEmit<T>(this ValueEventHandler<T>? handler, object sender, T value)
        {
            handler.SafeEmit(sender, value, null);
        }

        /// <summary>
        /// Raises the event with <paramref name="value"/>, running every handler even when one throws;
        /// a handler's exception goes to <paramref name="errorHandler"/> when given, and is logged.
        /// </summary>
        public static void SafeEmit<T>(this ValueEventHandler<T>? handler, object sender, T value, Action<Exception>? errorHandler)
        {
            if (handler == null)
                return;

            var args = new ValueEventArgs<T>(value);
            foreach (ValueEventHandler<T> single in handler.GetInvocationList())
            {
                try
                {
                    single(sender, args);
                }
                catch (Exception e)
                {
                    Report(e, single, errorHandler);
                }
            }
        }

        /// <summary>
        /// Runs every handler on the thread pool at the same time and completes when all have
        /// finished; a handler's exception is logged.
        /// </summary>
        public static Task SafeEmitAsyncParallel<T>(this ValueEventHandler<T>? handler, object sender, T value)
        {
            if (handler == null)
                return Task.CompletedTask;

            var args = new ValueEventArgs<T>(value);
            return Task.WhenAll(handler.GetInvocationList()
                .Cast<ValueEventHandler<T>>()
                .Select(single => Task.Run(() =>
                {
                    try
                    {
                        single(sender, args);
                    }
                    catch (Exception e)
                    {
                        Report(e, single, null);
                    }
                })));
        }

        private static void Report(Exception exception, Delegate handler, Action<Exception>? errorHandler)
        {
            Logger.Error(exception, "Event handler {0}.{1} failed.", handler.Method.DeclaringType, handler.Method.Name);

            errorHandler?.Invoke(exception);
        }
    }
}
