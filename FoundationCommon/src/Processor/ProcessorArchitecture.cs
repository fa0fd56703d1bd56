namespace Foundation.Common.Processor
{
    /// <summary>Processor architectures, numbered as Win32_Processor.Architecture reports them.</summary>
    public enum ProcessorArchitecture
    {
        X86 = 0,
        Mips = 1,
        Alpha = 2,
        PowerPC = 3,
        Arm = 5,
        Ia64 = 6,
        X64 = 9,
        Arm64 = 12,
    }
}
