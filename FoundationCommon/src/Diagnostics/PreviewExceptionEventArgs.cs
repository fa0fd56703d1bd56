using System.ComponentModel;
using Foundation.Annotations;

namespace Foundation.Common.Diagnostics
{
    /// <summary>
    /// Raised by <see cref="ExceptionManager.PreviewException"/>; setting Cancel keeps the exception
    /// from the handlers.
    /// </summary>
    public sealed class PreviewExceptionEventArgs : CancelEventArgs
    {
        public PreviewExceptionEventArgs(ExceptionInfo info)
        {
            Info = Check.NotNull(info, nameof(info));
        }

        public ExceptionInfo Info { get; }
    }
}
