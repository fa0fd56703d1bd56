namespace Foundation.Common.SecurityCenter
{
    /// <summary>
    /// A Security Center product state value: the provider, product state and signature status
    /// packed in one number.
    /// </summary>
    public readonly struct SecurityProductState
    {
        public SecurityProductState(uint value)
        {
            Value = value;
        }

        public uint Value { get; }

        public WscSecurityProviderState State => (WscSecurityProviderState)(Value & 0xF000);

        /// <summary>
        /// True when the product's signatures are out of date.
        /// </summary>
        public bool SignaturesOutOfDate => (Value & 0x00F0) != 0;

        public override string ToString() => Value.ToString("X6", System.Globalization.CultureInfo.InvariantCulture);
    }
}
