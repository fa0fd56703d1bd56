/*
 * Immutable error value with a required description and optional group and reason.
 */
using System;
using Foundation.Annotations;

namespace Foundation.Installer.Bootstrapper
{
	public sealed record ErrorData {

		/// <summary>
		/// Stands for no specific error: code int.MinValue, an empty description, and null group
		/// and reason.
		/// </summary>
		public static readonly ErrorData Unspecified = new(int.MinValue, String.Empty, null, null);

		public ErrorData(int errorCode, [NotNull] string errorDescription, string? errorGroup, string? errorReason)
		{
			Check.NotNull(errorDescription, nameof(errorDescription));

			ErrorCode = errorCode;
			ErrorDescription = errorDescription;
			ErrorGroup = errorGroup;
			ErrorReason = errorReason;
		}

		public int ErrorCode { get; }

		public string ErrorDescription { get; }

		public string? ErrorGroup { get; }

		public string? ErrorReason { get; }
	}
}
