namespace Calvotor.Scanner.OnAccessScan;

/// <summary>
/// Data container keys of the on-access scan setting and of its pause window.
/// </summary>
internal static class OnAccessScanSettingKeys
{
    public const string Setting = "OnAccessScanSetting";

    public const string PausedInfo = "OnAccessScanPausedInfo";

    /// <summary>
    /// The same keys as constants for attributes.
    /// </summary>
    public static class Id
    {
        public const string Setting = OnAccessScanSettingKeys.Setting;

        public const string PausedInfo = OnAccessScanSettingKeys.PausedInfo;
    }
}
