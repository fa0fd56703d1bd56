namespace Foundation.Common.Diagnostics
{
    /// <summary>
    /// Looks at an exception before the handlers get it: attaches details, or cancels its handling.
    /// Previewers are chained as decorators, each passing the args on to the next.
    /// </summary>
    public interface IExceptionPreviewer
    {
        void PreviewException(PreviewExceptionEventArgs args);
    }
}
