namespace Foundation.Common.Serialization
{
    /// <summary>
    /// The form <see cref="ObjectFormatter"/> is asked to store a data contract in.
    /// </summary>
    public enum ObjectFormatterHint
    {
        Json,
        Binary,
    }
}
