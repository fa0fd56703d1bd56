/*
 * Publishes six read-only version strings and a VersionsChanged event; the event carries no
 * values, so handlers must re-read the properties to learn what changed.
 */
using System;

namespace Calvotor.Aura.Manager.Engine
{
	internal interface IEngineNativeVersionsProvider
	{
		event EventHandler VersionsChanged;

		string ProductVersion { get; }

		string VirusVersion { get; }

		string DatabaseVersion { get; }

		string UpdateVersion { get; }

		string YrScanVersion { get; }

		string MLearnVersion { get; }
	}
}
