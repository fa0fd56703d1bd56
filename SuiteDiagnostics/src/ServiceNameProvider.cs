namespace Suite.Diagnostics
{
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using Foundation.Annotations;
	using Foundation.Diagnostics.AppDiagnostics;
	using Foundation.Sdk;

	/// <summary>
	/// A product instance service names provider. It returns only the empty local service name. Service names do not have port.
	/// </summary>
	internal sealed class ServiceNameProvider : IServiceNameProvider
	{
		readonly ISet<(bool IsNetwork, string Host)> services;

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceNameProvider" /> class.
		/// </summary>
		/// <param name="productInstance">The <see cref="IProductInstance" /> for which service names are queried.</param>
		public ServiceNameProvider(IProductInstance productInstance)
		{
			Check.NotNull(productInstance, nameof(productInstance));

			var builder = ImmutableHashSet.CreateBuilder<(bool IsNetwork, string Host)>();
			// The only entry: a local service (IsNetwork false) with an empty host and no port.
			builder.Add((false, ""));
			// The set is immutable, so callers that use the ISet add or remove methods get
			// NotSupportedException.
			this.services = builder.ToImmutable();
		}

		public ISet<(bool, string)> Services => this.services;
	}
}
