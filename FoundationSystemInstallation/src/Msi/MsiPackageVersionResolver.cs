/*
 * Resolves a single installed version for an MSI package by asking MsiHelper for the version of
 * each dependency product code. Lookups that throw Win32ErrorException are logged and kept with no
 * version. Only exactly one distinct non-null version across all codes counts as success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Foundation.Common;
using Foundation.Common.Interop;
using JetBrains.Annotations;
using NLog;

namespace Foundation.SystemInstallation.Msi {
	[PublicAPI]
	[Export(typeof(IMsiPackageVersionResolver))]
	[ThreadSafe]
	internal class MsiPackageVersionResolver : IMsiPackageVersionResolver {
		private static readonly ILogger _log = LogManager.GetCurrentClassLogger();

		/// <inheritdoc />
		public bool TryGetVersion(MsiPackage package, [MaybeNullWhen(false)] out Version version) {
			List<(Guid productCode, Version? version)> results = new List<(Guid productCode, Version? version)>(package.DependencyInstallationProductCode.Count);
			foreach (var productCode in package.DependencyInstallationProductCode)
				try {
					// Each code is passed as uppercase GUID text in braced form.
					results.Add((productCode, MsiHelper.GetVersion(productCode.ToString("B").ToUpperInvariant())));
				} catch (Win32ErrorException ex) {
					_log.Error(ex, "Failed to get version of product code {productCode}", productCode);
					results.Add((productCode, null));
				}
			// Only distinct non-null versions are counted: versions 1.2, 1.2 and an unresolved
			// code give a count of 1, so the result is 1.2.
			switch (results.Select(p => p.version)
						   .Where(p => p != null)
						   .Distinct()
						   .Count()) {
				case 0:
					version = null;
					break;
				case 1:
					version = results.Select(p => p.version)
									 .Where(p => p != null)
									 .First()!;
					break;
				// Disagreeing versions fail, and the log lists every code with its version or
				// "<unknown>".
				default:
					_log.Error(CultureInfo.InvariantCulture,
							   "MSI packages {codes} are not installed with the same version",
							   string.Join(", ",
										   results.Select(p => $"{p.productCode}({p.version?.ToString() ?? "<unknown>"})")));
					version = null;
					break;
			}
			return version != null;
		}
	}
}
