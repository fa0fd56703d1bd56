/*
 * Supplies the shared search patterns for a product install. Application logs use a fixed "*.log"
 * pattern, and subclasses derive MSI log patterns from the product's canonical and display names.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Diagnostics.LogsGatherers.Patterns;
using Foundation.Sdk;

namespace Foundation.Diagnostics.LogsGatherers.Patterns
{
	internal abstract class MsiLogFilesSearchPatternsBase : ILogFilesSearchPatterns
	{
		private readonly IEnumerable<string> _appLogSearchPatterns = new[] { "*.log" };
		private readonly IEnumerable<string> _appNames;

		protected MsiLogFilesSearchPatternsBase(IProductInstance productInstance)
		{
			Check.NotNull(productInstance, nameof(productInstance));

			// Spaces become underscores, so "My App" turns into "My_App". The Select is deferred,
			// so the replacement runs again each time Names is enumerated, over the two values
			// captured here.
			_appNames = new List<string> { productInstance.PrimaryCanonicalName, productInstance.DisplayName }.Select(p => p.Replace(' ', '_'));
		}

		public IEnumerable<string> AppLogSearchPatterns => _appLogSearchPatterns;

		/// <summary>
		/// This is recomputed by the subclass on every read.
		/// </summary>
		public IEnumerable<string> MsiLogSearchPatterns => GetMsiLogSearchPatterns();

		protected IEnumerable<string> Names => _appNames;

		protected abstract IEnumerable<string> GetMsiLogSearchPatterns();
	}
}
