/*
 * A serializable exception that can carry the URI of the API call it came from. That address is
 * internal, so only this assembly can set or read it.
 */
using System;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Exceptions
{
    [Serializable]
    public class ApiUnhandledException : Exception
    {
        /// <summary>
        /// The Uri of API call
        /// </summary>
        internal Uri ApiAddress { set; get; }

        /// <summary>
        /// The parameterless form falls back to a fixed default message.
        /// </summary>
        public ApiUnhandledException()
            : base("Unhadled exception occured.")
        {
        }

        public ApiUnhandledException(string message)
            : base(message)
        {
        }

        public ApiUnhandledException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The runtime needs this constructor to rebuild the exception during deserialization.
        /// </summary>
        protected ApiUnhandledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
