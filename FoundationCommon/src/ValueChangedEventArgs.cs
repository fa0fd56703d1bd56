namespace Foundation.Common
{
    /// <summary>
    /// Event arguments that carry the new value together with the value it replaced.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public class ValueChangedEventArgs<T> : ValueEventArgs<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueChangedEventArgs{T}"/> class.
        /// </summary>
        /// <param name="oldValue">The previous value.</param>
        /// <param name="newValue">The new value.</param>
        public ValueChangedEventArgs(T oldValue, T newValue)
            : base(newValue)
        {
            OldValue = oldValue;
        }

        /// <summary>
        /// Gets the previous value.
        /// </summary>
        public T OldValue { get; }
    }

    /// <summary>
    /// Creates instances of <see cref="ValueChangedEventArgs{T}"/>.
    /// </summary>
    public static class ValueChangedEventArgs
    {
        /// <summary>
        /// Creates a new <see cref="ValueChangedEventArgs{T}"/> for a change from
        /// <paramref name="oldValue"/> to <paramref name="newValue"/>.
        /// </summary>
        public static ValueChangedEventArgs<T> ChangeTo<T>(this T oldValue, T newValue) => new ValueChangedEventArgs<T>(oldValue, newValue);
    }
}
