namespace Foundation.Common.Serialization
{
    public enum MarkupType
    {
        /// <summary>
        /// JSON as UTF-8 bytes.
        /// </summary>
        BinaryJson,
    }
}
