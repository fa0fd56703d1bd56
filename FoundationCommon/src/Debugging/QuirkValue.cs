namespace Foundation.Common.Debugging
{
    /// <summary>
    /// A value read from the quirks.
    /// </summary>
    public readonly struct QuirkValue<T>
    {
        public QuirkValue(T value, bool hasValue)
        {
            Value = value;
            HasValue = hasValue;
        }

        /// <summary>
        /// The quirk's value, or default(T) when the quirk is not set.
        /// </summary>
        public T Value { get; }

        public bool HasValue { get; }
    }
}
