using System;
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Common.Diagnostics
{
    /// <summary>
    /// An exception (or any thrown object) on its way through <see cref="ExceptionManager"/>, with
    /// the path it came by and the details the previewers attach.
    /// </summary>
    public sealed class ExceptionInfo
    {
        /// <summary>
        /// A report without an exception: the message itself is the reported object.
        /// </summary>
        public ExceptionInfo(string message)
            : this(Check.NotNull(message, nameof(message)), ExceptionPath.Reported, null)
        {
        }

        public ExceptionInfo(object exceptionObject, ExceptionPath path, string? origin)
        {
            ExceptionObject = Check.NotNull(exceptionObject, nameof(exceptionObject));
            Path = path;
            // Without caller information the path names the origin.
            Origin = origin ?? path.ToString();
            Details = new Dictionary<string, object>();
        }

        /// <summary>
        /// The version of the common language runtime the process runs on.
        /// </summary>
        public static Version FrameworkVersion => Environment.Version;

        /// <summary>
        /// The thrown object; usually an <see cref="Exception"/>, but not necessarily.
        /// </summary>
        public object ExceptionObject { get; }

        public ExceptionPath Path { get; }

        /// <summary>
        /// The reporting member with its file and line, or the path name when unknown.
        /// </summary>
        public string? Origin { get; }

        public string Message => ExceptionObject is Exception exception ? exception.Message : ExceptionObject.ToString();

        /// <summary>
        /// The innermost exception, or null when the thrown object is not an exception.
        /// </summary>
        public Exception? BaseException => (ExceptionObject as Exception)?.GetBaseException();

        /// <summary>
        /// Details attached on the way (see <see cref="KnownExceptionKeys"/>).
        /// </summary>
        public Dictionary<string, object> Details { get; }

        public object this[string key]
        {
            get => Details.TryGetValue(key, out var value) ? value : null!;
            set => Details[key] = value;
        }

        public override string ToString() => $"{Path} ({Origin}): {ExceptionObject}";
    }
}
