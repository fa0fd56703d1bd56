namespace Foundation.Sdk.Process
{
    /// <summary>
    /// Reports whether the process runs as 32-bit or 64-bit.
    /// </summary>
    public interface IPlatformResolver
    {
        Platform Platform { get; }
    }

    public enum Platform
    {
        Win32,
        Win64
    }
}
