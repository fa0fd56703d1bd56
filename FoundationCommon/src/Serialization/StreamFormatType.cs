namespace Foundation.Common.Serialization
{
    /// <summary>
    /// The form <see cref="ObjectFormatter"/> wrote a data contract in.
    /// </summary>
    public enum StreamFormatType
    {
        /// <summary>
        /// UTF-8 text (JSON).
        /// </summary>
        Text,

        /// <summary>
        /// Binary XML.
        /// </summary>
        Binary,

        Json = Text,

        BinaryC = Binary,
    }
}
