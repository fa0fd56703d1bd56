/*
 * Exception type for registration conflicts; TryOrFail in CompositionRegistrarExtensions catches
 * exactly this type when throwOnDuplicate is false.
 */
using System;
using System.Runtime.Serialization;

namespace Foundation.Composition
{
    [Serializable]
    public class DuplicateRegistrationException : CompositionException
    {
        public DuplicateRegistrationException()
        { }

        public DuplicateRegistrationException(string message)
            : base(message)
        { }

        public DuplicateRegistrationException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Serialization constructor used when the exception is deserialized.
        /// </summary>
        protected DuplicateRegistrationException(
                SerializationInfo info,
                StreamingContext context)
            : base(info, context)
        { }
    }
}
