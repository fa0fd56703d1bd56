/*
 * Reports an invalid address as a URI format error that keeps the rejected address, prefixes it to
 * the message and carries it through serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Exceptions
{
    [Serializable]
    public class UriValidationException : UriFormatException
    {
        private readonly string _address;

        public UriValidationException(string address, string message)
            : base(message)
        {
            _address = address;
        }

        public UriValidationException(string address, string message, Exception innerException)
            : base(message, innerException)
        {
            _address = address;
        }

        protected UriValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // A null stored address becomes an empty string.
            _address = info.GetValue(nameof(Address), typeof(string)) as string ?? string.Empty;
        }

        public string Address => _address;

        /// <summary>
        /// For example, address "abc" with message "No scheme." gives "'abc' is an invalid address.
        /// No scheme."
        /// </summary>
        public override string Message => $"'{Address}' is an invalid address. {base.Message}";

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Address), Address);
            base.GetObjectData(info, context);
        }
    }
}
