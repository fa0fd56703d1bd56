/*
 * Reports the running platform; the enum aliases share values, so X86, Win32 and Windows32 compare
 * equal.
 */
namespace Foundation.Sdk.Process
{
    public interface IPlatformResolver
    {
        Platform Platform { get; }
    }

    public enum Platform
    {
        Win32,
        Win64,
        X86 = Win32,
        X64 = Win64,
        Windows32 = Win32,
        Windows64 = Win64,
    }
}
