namespace Foundation.Common.Data
{
    /// <summary>
    /// Provides a value.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public interface IValueProvider<out T>
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        T Value { get; }
    }
}
