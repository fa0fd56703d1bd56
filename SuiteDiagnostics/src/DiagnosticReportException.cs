namespace Suite.Diagnostics
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Exception used when diagnostics actions are in use
	/// </summary>
	[Serializable]
	public class DiagnosticReportException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DiagnosticReportException" /> class.
		/// </summary>
		public DiagnosticReportException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DiagnosticReportException" /> class.
		/// </summary>
		/// <param name="message">The exception message.</param>
		public DiagnosticReportException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DiagnosticReportException" /> class.
		/// </summary>
		/// <param name="message">The exception message.</param>
		/// <param name="innerException">The exception that gives context for this one.</param>
		public DiagnosticReportException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DiagnosticReportException"/> class.
		/// </summary>
		/// <param name="serializationInfo"><see cref="SerializationInfo" /> to use to initialize this instance.</param>
		/// <param name="streamingContext">A <see cref="StreamingContext" /> that describes the source and destination of the serialized stream.</param>
		protected DiagnosticReportException(SerializationInfo serializationInfo, StreamingContext streamingContext)
			: base(serializationInfo, streamingContext)
		{
		}
	}
}
