namespace Foundation.Common.Processor
{
    /// <summary>One physical processor of the machine.</summary>
    public sealed class ProcessorUnit
    {
        public ProcessorUnit(string name, ProcessorArchitecture architecture)
        {
            Name = name;
            Architecture = architecture;
        }

        public string Name { get; }

        public ProcessorArchitecture Architecture { get; }

        /// <summary>
        /// For example "Name (X64)". An unnamed architecture shows as its number.
        /// </summary>
        public override string ToString() => $"{Name} ({Architecture})";
    }
}
