using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;

namespace Foundation.Common.Extensions
{
    /// <summary>
    /// Extension methods over exceptions.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Gets the HRESULT of the exception.
        /// </summary>
        public static int GetHResult([NotNull] this Exception exception)
        {
            Check.NotNull(exception, nameof(exception));

            return exception.HResult;
        }

        /// <summary>
        /// Finds the first exception of type <typeparamref name="TException"/> in the exception or its
        /// inner exceptions (all inner exceptions of an <see cref="AggregateException"/>), searching depth first.
        /// </summary>
        public static bool TryUnwrapInnerException<TException>([CanBeNull] this Exception? exception, [MaybeNullWhen(false)] out TException found)
            where TException : Exception
        {
            switch (exception)
            {
                case null:
                    found = null;
                    return false;
                case TException match:
                    found = match;
                    return true;
                case AggregateException aggregate:
                    foreach (var inner in aggregate.InnerExceptions)
                    {
                        if (inner.TryUnwrapInnerException(out found))
                            return true;
                    }

                    found = null;
                    return false;
                default:
                    return exception.InnerException.TryUnwrapInnerException(out found);
            }
        }
        /// <summary>
        /// Gets the exception and every exception inside it (inner exceptions, and all inner
        /// exceptions of an <see cref="AggregateException"/>), outermost first.
        /// </summary>
        public static IEnumerable<Exception> Flatten([NotNull] this Exception exception)
        {
            Check.NotNull(exception, nameof(exception));

            var pending = new Stack<Exception>();
            pending.Push(exception);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                yield return current;

                if (current is AggregateException aggregate)
                {
                    for (var i = aggregate.InnerExceptions.Count - 1; i >= 0; i--)
                        pending.Push(aggregate.InnerExceptions[i]);
                }
                else if (current.InnerException != null)
                {
                    pending.Push(current.InnerException);
                }
            }
        }
    }
}
