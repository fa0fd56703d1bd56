/*
 * Bundles several exceptions into one AggregateException and lets callers pull out just the URI
 * validation failures among them. Every constructor passes its arguments unchanged to the matching
 * AggregateException constructor, so the inner list is fixed once the object is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Exceptions
{
	[Serializable]
	public class AggregateUriValidationException : AggregateException
	{
		public AggregateUriValidationException()
		{
		}
		public AggregateUriValidationException(string message) : base(message)
		{
		}
		public AggregateUriValidationException(string message, Exception innerException) : base(message, innerException)
		{
		}
		public AggregateUriValidationException(IEnumerable<Exception> innerExceptions) : base(innerExceptions)
		{
		}
		public AggregateUriValidationException(params Exception[] innerExceptions) : base(innerExceptions)
		{
		}
		public AggregateUriValidationException(string message, IEnumerable<Exception> innerExceptions) : base(message, innerExceptions)
		{
		}
		public AggregateUriValidationException(string message, params Exception[] innerExceptions) : base(message, innerExceptions)
		{
		}
		protected AggregateUriValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		public IEnumerable<UriValidationException> ValidationExceptions
		{
			get
			{
				// The filter runs again on each enumeration. Inner exceptions of any other type
				// are skipped, so an aggregate with no URI validation errors yields an empty
				// sequence.
				return from ex in InnerExceptions
				where ex is UriValidationException
				select (UriValidationException)ex;
			}
		}
	}
}
