namespace Foundation.Common.Diagnostics
{
    /// <summary>
    /// Keys of the details that previewers attach to an <see cref="ExceptionInfo"/>.
    /// </summary>
    public static class KnownExceptionKeys
    {
        public const string IsCanceled = "is_canceled";
        public const string IsPreviewed = "is_previewed";
        public const string Process = "process";
        public const string Memory = "memory";
        public const string TargetVersion = "target_version";
        public const string NativeErrorCode = "native_error_code";
        public const string Win32ErrorCode = "win32_error_code";
    }
}
