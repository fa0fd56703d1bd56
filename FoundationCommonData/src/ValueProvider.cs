namespace Foundation.Common.Data
{
    /// <summary>
    /// Creates instances of <see cref="IValueProvider{T}"/>.
    /// </summary>
    public static class ValueProvider
    {
        /// <summary>
        /// Creates a provider that always gives <paramref name="value"/>.
        /// </summary>
        public static IValueProvider<T> Create<T>(T value) => new ConstantValueProvider<T>(value);

        private sealed class ConstantValueProvider<T> : IValueProvider<T>
        {
            public ConstantValueProvider(T value)
            {
                Value = value;
            }

            public T Value { get; }
        }
    }
}
