/*
 * Supplies HangTimeout as a single read-only TimeSpan setting.
 */
using System;

namespace Calvotor.Aura.Manager.Tracking
{
	internal interface IApiCallHangTrackingServiceSettings
	{
		TimeSpan HangTimeout { get; }
	}
}
