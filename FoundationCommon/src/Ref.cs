namespace Foundation.Common
{
    /// <summary>
    /// A value kept in an object, so that it can be shared and changed in place, even passed by
    /// <c>ref</c> through its field.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public sealed class Ref<T>
    {
        /// <summary>
        /// The value.
        /// </summary>
        public T Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="Ref{T}"/> class holding <paramref name="value"/>.
        /// </summary>
        public Ref(T value)
        {
            Value = value;
        }
    }
}
