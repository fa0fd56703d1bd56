using System;

namespace Foundation.Common
{
    /// <summary>
    /// Event arguments that carry a single value.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public class ValueEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueEventArgs{T}"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public ValueEventArgs(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public T Value { get; }
    }

    /// <summary>
    /// Creates instances of <see cref="ValueEventArgs{T}"/>.
    /// </summary>
    public static class ValueEventArgs
    {
        /// <summary>
        /// Creates a new <see cref="ValueEventArgs{T}"/> holding <paramref name="value"/>.
        /// </summary>
        public static ValueEventArgs<T> Create<T>(T value) => new ValueEventArgs<T>(value);
    }

    /// <summary>
    /// Represents the method that handles an event carrying a single value.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public delegate void ValueEventHandler<T>(object sender, ValueEventArgs<T> e);
}
