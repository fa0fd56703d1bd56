using System;
using Foundation.Tracking.Declarative;
using Newtonsoft.Json;
using Foundation.Common.Serialization.Json;

namespace Suite.Service.Av.Reporting.UpdateDatabase
{
	/// <summary>
	///     Represents patterns <b>end</b> telemetry event.
	/// </summary>
	[EventMetadata("update_db_end")]
	public class UpdateEndEvent
	{
		/// <summary>
		///     Gets or sets patterns update duration time.
		/// </summary>
		[JsonConverter(typeof(UnixTimeConverter))]
		[JsonProperty("duration")]
		public TimeSpan Duration { get; set; }

		/// <summary>
		///     Gets or sets ID of the check attempt this update relates to.
		/// </summary>
		[JsonProperty("caid")]
		public Guid CheckAttemptId { get; set; }

		/// <summary>
		///     Gets or sets error description in case patterns update was failed.
		/// </summary>
		[JsonProperty("error")]
		public string ErrorDescription { get; set; }

		/// <summary>
		///     Gets or sets error code in case patterns update was failed.
		/// </summary>
		[JsonProperty("error_code")]
		public int ErrorCode { get; set; }
	}

	/// <summary>
	///     Represents patterns <b>start</b> telemetry event.
	/// </summary>
	[EventMetadata("update_db_start")]
	public class UpdateStartEvent
	{
		/// <summary>
		///     Gets or sets the reason of the check attempt (scan).
		/// </summary>
		[JsonProperty("reason")]
		public string Reason { get; set; }

		/// <summary>
		///     Gets or sets the database version.
		/// </summary>
		[JsonProperty("db_version")]
		public string Version { get; set; }

		/// <summary>
		///     Gets or sets ID of the check attempt this update relates to.
		/// </summary>
		[JsonProperty("caid")]
		public Guid CheckAttemptId { get; set; }
	}
}
