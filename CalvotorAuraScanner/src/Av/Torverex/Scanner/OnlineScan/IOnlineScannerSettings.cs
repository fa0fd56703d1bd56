/*
 * Online scanner settings: a mode, cache lifetimes for known and unknown results, a cache store
 * timeout and batch size bounds. Also declares an operation result enum.
 */
using System;

namespace Calvotor.Aura.Scanner.OnlineScan
{
	internal interface IOnlineScannerSettings
	{
		OnlineScannerMode OnlineScannerMode { get; }

		TimeSpan CacheLifetime { get; }

		TimeSpan UnknownCacheLifetime { get; }

		TimeSpan CacheStoreTimeout { get; }

		int MinBatchSize { get; }

		int MaxBatchSize { get; }
	}
    public enum OnlineScanOperationResult
    {
        None,
        Unknown,
        Threat,
        Safe
    }
}
