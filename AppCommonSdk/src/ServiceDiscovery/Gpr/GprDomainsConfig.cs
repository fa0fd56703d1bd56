using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.ServiceDiscovery.Configuration;

namespace App.Common.Sdk.ServiceDiscovery.Gpr
{
	/// <summary>
	/// The GPR backend domains configuration discovered by service discovery.
	/// </summary>
	[DataContract]
	public sealed class GprDomainsConfig
    {
		#region Static fields
		/// <summary>
		/// Gets default <see cref="GprDomainsConfig"/> configuration.
		/// </summary>
		public static readonly GprDomainsConfig Default = new();
		#endregion


		#region Fields
		private readonly ICollection<Uri> _domains;
		#endregion


		#region Properties
		/// <summary>
		/// Gets or initializes a collection of gpr backend domains.
		/// </summary>
		[DataMember(Name = "domains", IsRequired = true)]
        public ICollection<Uri> Domains
        {
            get => _domains;
            init => _domains = value;
        }
        #endregion


		#region Constructors
		/// <summary>
		/// Initializes new instance of a <see cref="GprDomainsConfig"/>.
		/// </summary>
		public GprDomainsConfig()
		{
            // Built-in domain returned by Default, or the platform backend setting's server; a
            // deserialized "domains" value replaces it through the init accessor.
            _domains = new[] { Foundation.ServiceDiscovery.PlatformBackendSetting.TryGetUrl(out var backendUrl) ? backendUrl : new Uri("https://experimentation.ixrovel.com") };
        }
        #endregion
    }
}
