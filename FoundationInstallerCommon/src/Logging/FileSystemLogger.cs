/*
 * Appends timestamped lines to one log file without blocking callers. Each call captures the
 * current time and the arguments in a LogEntry, then queues the write on an exclusive scheduler,
 * so entries are formatted and appended one at a time. The path is fixed when the logger is built.
 * All entries share one StringBuilder, which they use only inside those queued tasks. An
 * IOException during an append drops that entry.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Extensions;

namespace Foundation.Installer.Common.Logging
{
    public sealed class FileSystemLogger : ILogger
    {
        /// <summary>
        /// Passing an empty array sends a plain message down the no-format branch, so braces in it
        /// are written literally.
        /// </summary>
        private static readonly object[] EmptyArgs = Array.Empty<object>();

        private const string DateTimeFormatString = "yyyy-MM-dd HH:mm:ss";

        private readonly string _path;

        /// <summary>
        /// The exclusive scheduler runs one queued write at a time, which keeps appends from
        /// interleaving and keeps entries from using the shared builder at the same moment.
        /// </summary>
        private readonly TaskFactory _exclusiveTaskFactory;

        /// <summary>
        /// Shared by every LogEntry and cleared on each use; this works only because ToString runs
        /// inside tasks on the exclusive scheduler.
        /// </summary>
        private readonly StringBuilder _stringBuilder;

        private readonly DateTimeFormat _dateTimeFormat;

        public FileSystemLogger(ILogFilePathProvider pathProvider)
        {
            // The provider builds the name from the current time, so reading it once here keeps
            // every entry from this logger in a single file.
            _path = Check.NotNull(pathProvider, nameof(pathProvider)).LogFilePath;

            _exclusiveTaskFactory = new TaskFactory(new ConcurrentExclusiveSchedulerPair().ExclusiveScheduler);

            _stringBuilder = new StringBuilder(1024);

            _dateTimeFormat = new DateTimeFormat(DateTimeFormatString, CultureInfo.InvariantCulture);
        }

        public void Log(string message)
        {
            Log(message, EmptyArgs);
        }

        public void Log(string format, params object?[] args)
        {
            // Only the timestamp is fixed here; the arguments are formatted later on the queued
            // task, so an argument that changes after this call is written in its changed state.
            var logEntry = new LogEntry(_stringBuilder, DateTime.Now, format, args)
            {
                DateTimeFormat = _dateTimeFormat
            };

            // Fire-and-forget: the call returns before anything is written, and the task is not
            // awaited, so pending entries may not yet be on disk when the caller moves on.
            _exclusiveTaskFactory.StartNew(state => Log((LogEntry)state!), logEntry);
        }

        private void Log(LogEntry entry)
        {
            try
            {
                // Each entry opens, appends to and closes the file, which is created if it is
                // missing.
                File.AppendAllText(_path, entry.ToString());
            }
            catch (IOException)
            {
            }
        }

        private sealed class LogEntry
        {
            private readonly DateTime _timeStamp;

            private readonly string _format;

            private readonly object?[] _args;

            private readonly StringBuilder _stringBuilder;

            public LogEntry(StringBuilder stringBuilder, DateTime timeStamp, string format, params object?[] args)
            {
                _timeStamp = timeStamp;

                _format = format;

                _stringBuilder = stringBuilder;

                _args = args;

                // Default format only; the initializer in Log replaces it with the logger's own
                // format.
                DateTimeFormat = new DateTimeFormat(CultureInfo.InvariantCulture.DateTimeFormat.ShortDatePattern);
            }

            public DateTimeFormat DateTimeFormat { get; set; }

            public override string ToString()
            {
                _stringBuilder.Clear();

                // A line is the timestamp, then a space, tab and space, then the message.
                _stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} \t ", _timeStamp.ToString(DateTimeFormat.FormatString, DateTimeFormat.FormatProvider));

                // With no arguments the format text is appended as it is, so braces need no
                // escaping.
                if (_args.IsEmpty())
                {
                    _stringBuilder.Append(_format);
                }
                else
                {
                    _stringBuilder.AppendFormat(CultureInfo.InvariantCulture, _format, _args);
                }

                // Ends each entry with a line break, so each call produces one line unless the
                // message itself contains line breaks.
                _stringBuilder.AppendLine();

                return _stringBuilder.ToString();
            }
        }
    }
}
