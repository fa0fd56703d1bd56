namespace Suite.Common.Av.Communication
{
	/// <summary>
	/// Used to determine if USB scan was started automatically or manually by the user.
	/// </summary>
	public enum USBScanActionStatus
	{
		/// <summary>
		/// Zero is manual, so an unset status is treated as a user-started scan.
		/// </summary>
		USBScanManual = 0,
		USBScanAuto = 1,
		USBAttached = 2,
		USBScanCancel = 3,
		Error = 4,
		Blocked = 5
	}
}
