/*
 * A data-contract record that pairs an update wall id with the time it was presented. Empty, with
 * an empty id and DateTimeOffset.MinValue, serves as the no-data value.
 */
using System;
using System.Runtime.Serialization;

namespace Suite.Client.Presentation.Update
{
	[DataContract]
	public record UpdateWallData
	{
		public static readonly UpdateWallData Empty = new(string.Empty, DateTimeOffset.MinValue);

		public UpdateWallData(string id, DateTimeOffset presentedDate)
		{
			Id = id;
			PresentedDate = presentedDate;
		}

		[DataMember]
		public string Id { get; init; }

		[DataMember]
		public DateTimeOffset PresentedDate { get; init; }
	}
}
