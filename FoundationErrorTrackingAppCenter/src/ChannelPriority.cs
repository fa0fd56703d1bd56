namespace Foundation.ErrorTracking.AppCenter
{
    /// <summary>
    /// How urgently logs are sent; every log goes out at once, whatever the priority.
    /// </summary>
    internal enum ChannelPriority
    {
        Default,
        High
    }
}
