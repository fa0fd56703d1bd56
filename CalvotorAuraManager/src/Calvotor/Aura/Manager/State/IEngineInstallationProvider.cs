/*
 * Public read-only view of EngineInstallationState plus a change event with no data, so handlers
 * re-read InstallationState.
 */
using System;

namespace Calvotor.Aura.Manager.State
{
	public interface IEngineInstallationProvider
	{
		event EventHandler InstallationStateChanged;

		/// <summary>
		/// Uninstalled and Registered share values with NotInstalled and Installed, so a returned
		/// value cannot tell those pairs apart.
		/// </summary>
		EngineInstallationState InstallationState { get; }
	}
}
