/*
 * Chooses the service discovery API version for a section key: keys in a set filled once in the
 * constructor get V1, and any other key gets V0.
 */
using System.Collections.Generic;
using Foundation.ServiceDiscovery;

namespace Suite.Common.ServiceDiscovery
{
	/// <inheritdoc cref="IServiceDiscoveryApiVersionProvider" />
	internal sealed class SuiteServiceDiscoveryApiVersionProvider : IServiceDiscoveryApiVersionProvider
	{
		private readonly HashSet<SectionKey> _supportedSectionKeysApiV1;

		public SuiteServiceDiscoveryApiVersionProvider()
		{
			// Only the suite features key is listed, so a new V1 section must be added here.
			_supportedSectionKeysApiV1 = new HashSet<SectionKey>
			{
				SectionKeys.SuiteFeatures
			};
		}

		/// <inheritdoc />
		public ServiceDiscoveryApiVersion GetApiVersion(SectionKey sectionKey)
		{
			if (!_supportedSectionKeysApiV1.Contains(sectionKey))
			{
				return ServiceDiscoveryApiVersion.V0;
			}

			return ServiceDiscoveryApiVersion.V1;
		}
	}
}
