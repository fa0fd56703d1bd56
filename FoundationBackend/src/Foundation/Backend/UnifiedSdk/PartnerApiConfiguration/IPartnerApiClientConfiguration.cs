/*
 * Disposable configuration exposing a base domain and a domain list, raising DomainsChanged with a
 * list in its args.
 */
using System;
using System.Collections.Generic;
using Foundation.Common;

namespace Foundation.Backend.UnifiedSdk.PartnerApiConfiguration
{
	public interface IPartnerApiClientConfiguration : IDisposable
	{
		event EventHandler<ValueEventArgs<IReadOnlyList<Uri>>> DomainsChanged;

        Uri BaseDomain { get; }

        IReadOnlyList<Uri> Domains { get; }
	}
}
