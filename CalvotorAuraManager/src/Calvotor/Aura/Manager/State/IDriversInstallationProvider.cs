/*
 * Reports the current DriverInstallationState through a property and raises a payload-free event
 * on change, so handlers re-read the property.
 */
using System;

namespace Calvotor.Aura.Manager.State
{
	internal interface IDriversInstallationProvider
	{
		event EventHandler InstallationStateChanged;

		DriverInstallationState InstallationState { get; }
	}
}
