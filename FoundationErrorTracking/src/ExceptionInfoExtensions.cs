using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.ErrorTracking.Dto;

namespace Foundation.ErrorTracking
{
    public static class ExceptionInfoExtensions
    {
        /// <summary>
        /// Copies the exception, its stack frames and its inner exceptions (all of them for an
        /// <see cref="AggregateException"/>) into a serializable <see cref="ExceptionInfo"/>.
        /// </summary>
        public static ExceptionInfo ToExceptionInfo(this Exception exception)
        {
            Check.NotNull(exception, nameof(exception));

            // InnerException of an AggregateException is only its first inner exception, so
            // InnerExceptions is read to keep them all. Other exceptions give zero or one.
            IEnumerable<Exception> inner = exception is AggregateException aggregate
                ? aggregate.InnerExceptions
                : exception.InnerException is null ? Enumerable.Empty<Exception>() : new[] { exception.InnerException };

            // FullName can be null for some types, so Name is the fallback. Inner exceptions are
            // converted recursively, each with its own frames.
            return new ExceptionInfo
            {
                Type = exception.GetType().FullName ?? exception.GetType().Name,
                Message = exception.Message,
                StackTrace = exception.StackTrace,
                Frames = GetFrames(exception),
                InnerExceptions = inner.Select(ToExceptionInfo).ToArray()
            };
        }

        private static IReadOnlyList<StackFrameInfo> GetFrames(Exception exception)
        {
            // The true reads the file name and line number where debug symbols are present.
            var frames = new System.Diagnostics.StackTrace(exception, true).GetFrames();
            // GetFrames can return null when there are no frames. An empty list is returned then.
            if (frames == null)
            {
                return Array.Empty<StackFrameInfo>();
            }

            return frames
                .Select(frame => (Frame: frame, Method: frame.GetMethod()))
                .Select(p => new StackFrameInfo
                {
                    ClassName = p.Method?.DeclaringType?.FullName,
                    MethodName = p.Method?.Name,
                    FileName = p.Frame.GetFileName(),
                    LineNumber = p.Frame.GetFileLineNumber()
                })
                .ToArray();
        }
    }
}
