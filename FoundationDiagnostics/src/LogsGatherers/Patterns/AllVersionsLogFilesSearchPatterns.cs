/*
 * Builds MSI log search patterns that match every installed version, with one wildcard pattern per
 * product name from the base class.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Sdk;

namespace Foundation.Diagnostics.LogsGatherers.Patterns
{
	internal sealed class AllVersionsLogFilesSearchPatterns : MsiLogFilesSearchPatternsBase
	{
		public AllVersionsLogFilesSearchPatterns(IProductInstance productInstance)
			: base(productInstance)
		{
		}

		protected override IEnumerable<string> GetMsiLogSearchPatterns()
		{
			// For example, the name "My_App" yields "My_App_*.log".
			return Names.Select(name => name + "_*.log");
		}
	}
}
