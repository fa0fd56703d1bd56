/*
 * Contract whose LoadEndpoints returns a mutable collection of endpoint URIs.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Backend.UnifiedSdk.PartnerApiConfiguration
{
	public interface ILocalConfigurationLoader
	{
        ICollection<Uri> LoadEndpoints();
    }
}
