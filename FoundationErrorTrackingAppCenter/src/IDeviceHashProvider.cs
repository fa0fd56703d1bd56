namespace Foundation.ErrorTracking.AppCenter
{
    /// <summary>
    /// The hash that identifies this device; the App Center user id starts with it.
    /// </summary>
    public interface IDeviceHashProvider
    {
        string Value { get; }
    }
}
