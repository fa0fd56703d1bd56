namespace Suite.Service.Av.Settings
{
    /// <summary>
    /// The stored choices of what to do after a scan.
    /// </summary>
    public interface IAvSettingsService
    {
        bool ShutdownAfterScan { get; set; }

        bool LogOffAfterScan { get; set; }

        bool CleanThreatsAfterScan { get; set; }

        bool ShutdownAfterScheduleScan { get; set; }
    }
}
