using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Runs an action again, after a pause, while it fails with the handled exception type, up to
    /// a number of retries; the last failure is rethrown.
    /// </summary>
    internal sealed class RetryPolicy
    {
        private readonly Func<Exception, bool> _handles;
        private readonly int _retryCount;
        private readonly TimeSpan _pause;
        private readonly Action<Exception, int, TimeSpan, IDictionary<string, object>> _onRetry;

        private RetryPolicy(
            Func<Exception, bool> handles,
            int retryCount,
            TimeSpan pause,
            Action<Exception, int, TimeSpan, IDictionary<string, object>> onRetry)
        {
            _handles = handles;
            _retryCount = retryCount;
            _pause = pause;
            _onRetry = onRetry;
        }

        public static RetryPolicy Handle<TException>(
            int retryCount,
            TimeSpan pause,
            Action<Exception, int, TimeSpan, IDictionary<string, object>> onRetry)
            where TException : Exception
        {
            Check.NotNull(onRetry, nameof(onRetry));

            return new RetryPolicy(exception => exception is TException, retryCount, pause, onRetry);
        }

        /// <summary>
        /// The context is handed to every attempt and to the retry callback, which may change it
        /// for the next attempt.
        /// </summary>
        public async Task ExecuteAsync(Func<IDictionary<string, object>, Task> action, IDictionary<string, object> context)
        {
            Check.NotNull(action, nameof(action));

            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    await action(context).ConfigureAwait(false);
                    return;
                }
                catch (Exception exception) when (_handles(exception) && attempt <= _retryCount)
                {
                    _onRetry(exception, attempt, _pause, context);
                }

                await Task.Delay(_pause).ConfigureAwait(false);
            }
        }
    }
}
