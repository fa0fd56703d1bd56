using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace App.Common.Sdk.ServiceDiscovery.Experiments
{
	/// <summary>
	/// The configuration for all experiments toggles.
	/// </summary>
	[Serializable]
    public class ExperimentsToggles : Dictionary<String, Object>
    {
		/// <summary>
		/// Initializes new instance of <see cref="ExperimentsToggles"/>.
		/// </summary>
		public ExperimentsToggles()
		{}

		/// <summary>
		/// Initializes new instance of <see cref="ExperimentsToggles"/>.
		/// </summary>
		/// <param name="serializationInfo"><see cref="SerializationInfo"/> instance.</param>
		/// <param name="streamingContext"><see cref="StreamingContext"/> instance.</param>
		protected ExperimentsToggles(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
		{ }
    }
}
