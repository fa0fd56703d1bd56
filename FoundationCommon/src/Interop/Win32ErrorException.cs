using System.ComponentModel;

namespace Foundation.Common.Interop
{
    /// <summary>
    /// A system call that returned an error code rather than setting the last error.
    /// </summary>
    public class Win32ErrorException : Win32Exception
    {
        public Win32ErrorException(int error)
            : base(error)
        {
        }
    }
}
