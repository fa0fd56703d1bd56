using System;

namespace Foundation.Update
{
    /// <summary>
    /// A step of the update failed.
    /// </summary>
    public class UpdateException : Exception
    {
        public UpdateException(string message)
            : base(message)
        {
        }

        public UpdateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
