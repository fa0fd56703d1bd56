using System.Runtime.InteropServices;

namespace Foundation.Common.Interop
{
    /// <summary>
    /// COM error codes the product tells apart.
    /// </summary>
    public enum HRESULT
    {
        /// <summary>
        /// The WPF render thread failed (milerr.h).
        /// </summary>
        UCEERR_RENDERTHREADFAILURE = unchecked((int)0x88980406),
    }

    public static class ComExceptionExtensions
    {
        /// <summary>
        /// True when the exception carries the given error code.
        /// </summary>
        public static bool Match(this COMException exception, HRESULT error)
        {
            return exception != null && exception.ErrorCode == (int)error;
        }
    }
}
