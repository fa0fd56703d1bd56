/*
 * Supplies the AppCenter application secret as a fixed Guid held in a static field, so every
 * instance returns the same value.
 */
using System;
using Foundation.ErrorTracking.AppCenter;

namespace Suite.Diagnostics.AppCenter
{
	public sealed class SuiteAppCenterSecret : IAppCenterSecret
	{
		#region Fields

		private readonly static Guid _AppSecret = new Guid(
			0x00000000, 0x0000, 0x0000, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00);

		#endregion

		#region Interface IAppCenterSecret

		public Guid AppSecret => _AppSecret;

		#endregion
	}
}
