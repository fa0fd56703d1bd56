/*
 * Reads online scanner settings from the scanner's online-scan quirk section each time a property
 * is read, so nothing is cached and a changed value takes effect on the next read. Each getter
 * falls back to a built-in default when the stored value does not parse or is not positive. The
 * minimum and maximum batch sizes are resolved independently, with no check that one stays below
 * the other.
 */
using System;


using Foundation.Common;
using Foundation.Common.Debugging;

namespace Calvotor.Aura.Scanner.OnlineScan
{
    /// <inheritdoc cref="IOnlineScannerSettings" />
	internal class OnlineScannerSettings : IOnlineScannerSettings
	{
		/// <summary>
		/// Defaults used when the configured lifetime or timeout is zero or negative.
		/// </summary>
		private static readonly TimeSpan DefaultCacheLifetime = TimeSpan.FromDays(7);
		private static readonly TimeSpan DefaultUnknownCacheLifetime = TimeSpan.FromDays(5);
		private static readonly TimeSpan DefaultCacheStoreTimeout = TimeSpan.FromSeconds(15);

		/// <inheritdoc />
		public OnlineScannerMode OnlineScannerMode
		{
			get
			{
				var quirkValue = Quirks.Instance[FeatureConfiguration.Scanners.QuirkName][FeatureConfiguration.Scanners.OnlineScan.QuirkName].Get<string>(FeatureConfiguration.Scanners.OnlineScan.OnlineScannerMode).Value;
				
				// A missing, empty or unrecognized mode string fails to parse, so the mode falls
				// back to On.
				if (!Enum.TryParse(quirkValue, out OnlineScannerMode result))
				{
					return OnlineScannerMode.On;
				}

				return result;
			}
		}

		/// <inheritdoc />
		public TimeSpan CacheLifetime
		{
			get
			{
				var cacheLifetime =
					Quirks.Instance[FeatureConfiguration.Scanners.QuirkName][FeatureConfiguration.Scanners.OnlineScan.QuirkName].Get<TimeSpan>(FeatureConfiguration.Scanners.OnlineScan.CacheLifetime).Value;

				// Zero or negative lifetimes count as unset; for example, a stored value of zero
				// yields seven days.
				return cacheLifetime <= TimeSpan.Zero ? DefaultCacheLifetime : cacheLifetime;
			}
		}

		/// <inheritdoc />
		public TimeSpan UnknownCacheLifetime
		{
			get
			{
				var cacheLifetime = Quirks.Instance[FeatureConfiguration.Scanners.QuirkName][FeatureConfiguration.Scanners.OnlineScan.QuirkName].Get<TimeSpan>(FeatureConfiguration.Scanners.OnlineScan.UnknownCacheLifetime).Value;
				
				// The same rule applies here: a stored value of zero or less yields five days.
				return cacheLifetime <= TimeSpan.Zero ? DefaultUnknownCacheLifetime : cacheLifetime;
			}
		}

		/// <inheritdoc />
		public TimeSpan CacheStoreTimeout
		{
			get
			{
				var cacheLifetime =
					Quirks.Instance[FeatureConfiguration.Scanners.QuirkName][FeatureConfiguration.Scanners.OnlineScan.QuirkName].Get<TimeSpan>(FeatureConfiguration.Scanners.OnlineScan.CacheStoreTimeout).Value;

				return cacheLifetime <= TimeSpan.Zero ? DefaultCacheStoreTimeout : cacheLifetime;
			}
		}
		/// <inheritdoc />
		public int MinBatchSize
		{
			get
			{
				var batchSize = Quirks.Instance[FeatureConfiguration.Scanners.QuirkName][FeatureConfiguration.Scanners.OnlineScan.QuirkName]
					.Get<int>(FeatureConfiguration.Scanners.OnlineScan.MinBatchSize).Value;

				// A stored value of zero or below falls back to a minimum batch size of 10.
				return batchSize <= 0 ? 10 : batchSize;
			}
		}

		/// <inheritdoc />
		public int MaxBatchSize
		{
			get
			{
				var batchSize = Quirks.Instance[FeatureConfiguration.Scanners.QuirkName][FeatureConfiguration.Scanners.OnlineScan.QuirkName]
					.Get<int>(FeatureConfiguration.Scanners.OnlineScan.MaxBatchSize).Value;

				// A stored value of zero or below falls back to a maximum batch size of 100.
				return batchSize <= 0 ? 100 : batchSize;
			}
		}
	}
}
