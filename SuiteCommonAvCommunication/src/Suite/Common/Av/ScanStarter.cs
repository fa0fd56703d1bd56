namespace Suite.Common.Av
{
	/// <summary>
	/// Describes the type of such an on-demand scan. They are handled by the scheduler and executed by scanner stream.
	/// </summary>
	public enum OnDemandScanType
	{
		/// <summary>
		/// Quick system scan.
		/// </summary>
		Quick =  0,
		/// <summary>
		/// Full system scan.
		/// </summary>
		Full = 1,
		/// <summary>
		/// Custom system scan.
		/// </summary>
		Custom = 2,
		/// <summary>
		/// Schedule scan.
		/// </summary>
		Schedule = 3,
		/// <summary>
		/// USB scan.
		/// </summary>
		USB = 4,
		/// <summary>
		/// Advanced system scan.
		/// </summary>
		Advanced = 5,
		/// <summary>
		/// The service's names for the quick, custom and USB scans.
		/// </summary>
		Fast = Quick,
		CustomScan = Custom,
		UsbDriveScan = USB
	}

	/// <summary>
	/// Specifies frequency scheduled scan should be run with.
	/// </summary>
	public enum ScanTime
	{
		/// <summary>
		/// Runs every day.
		/// </summary>
		Daily = 0,
		/// <summary>
		/// Run once a week.
		/// </summary>
		Weekly = 1,
		/// <summary>
		/// Run once every 1, 2, 4 or 8 hours.
		/// </summary>
		Hourly = 2,
		/// <summary>
		/// Runs every 10 30 or 60 minutes.
		/// </summary>
		Minutes = 3
	}

	/// <summary>
	/// Describes types of scans. Includes On Access scan.
	/// </summary>
	public enum ScanType
	{
		/// <summary>
		/// Quick system scan.
		/// </summary>
		Quick = 0,
		/// <summary>
		/// Full system scan.
		/// </summary>
		Full = 1,
		/// <summary>
		/// Custom system scan.
		/// </summary>
		Custom = 2,
		/// <summary>
		/// Real time protection (on-access) scan.
		/// </summary>
		OnAccess = 3,
		/// <summary>
		/// USB scan.
		/// </summary>
		USB = 4,
		/// <summary>
		/// The service's scan types. Each has its own value: the scan history keeps one record per
		/// value. Memory is the service's name for the real-time (on-access) scan.
		/// </summary>
		Fast = 5,
		Advanced = 6,
		Memory = OnAccess,
		SandBox = 8,
		Behavioral = 9
	}
}
