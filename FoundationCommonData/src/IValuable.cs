namespace Foundation.Common.Data
{
    /// <summary>
    /// A value that can be read, set and observed.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public interface IValuable<T> : IValueProvider<T>, IValueChangedProvider<T>, IValueStorageProvider<T>
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        new T Value { get; set; }
    }
}
