/*
 * Supplies the time limit for online checks during on-demand scans.
 */
using System;

namespace Calvotor.Aura.Scanner.OnDemandScan
{
	internal interface IOnDemandSettings
	{
		TimeSpan OnlineScanTimeout { get; }
	}
}
