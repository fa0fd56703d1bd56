using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Suite.Common.Av.Communication
{
	/// <summary>
	/// Object representing quarantined item.
	/// </summary>
	public interface IQuarantinedItem : IEquatable<IQuarantinedItem>, ISerializable
	{
		/// <summary>
		/// Gets id of item.
		/// </summary>
		Guid Id { get; }
		/// <summary>
		/// Gets original location of object before it's been quarantined.
		/// </summary>
		string OriginalLocation { get; }
		/// <summary>
		/// Gets time when item was quarantined.
		/// </summary>
		long QuarantinedAt { get; }
		/// <summary>
		/// Gets collection of information about found threats in quarantined item.
		/// </summary>
		IReadOnlyCollection<ThreatInfo> Threats { get; }
	}
}
