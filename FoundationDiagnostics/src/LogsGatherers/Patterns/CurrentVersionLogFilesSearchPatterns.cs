/*
 * Builds MSI log search patterns limited to the product's current version by pairing each
 * base-class name with the first three version components.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Sdk;

namespace Foundation.Diagnostics.LogsGatherers.Patterns
{
	internal sealed class CurrentVersionLogFilesSearchPatterns : MsiLogFilesSearchPatternsBase
	{
		private readonly IProductInstance _productInstance;

		public CurrentVersionLogFilesSearchPatterns(IProductInstance productInstance)
			: base(productInstance)
		{
			_productInstance = Check.NotNull(productInstance, nameof(productInstance));
		}

		protected override IEnumerable<string> GetMsiLogSearchPatterns()
		{
			var version = _productInstance.Version;
			return Names.Select(name => name + "_" + version.ToString(3) + "*.log");
		}
	}
}
