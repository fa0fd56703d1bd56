namespace Foundation.Common.Reflection
{
    /// <summary>
    /// Gives namespace-qualified names of types.
    /// </summary>
    public static class Namespace
    {
        /// <summary>
        /// Gets the namespace-qualified name of <typeparamref name="T"/>, for example
        /// "Foundation.Common.Data.Persistence.Registry.RegistryWatchPool".
        /// </summary>
        public static string Of<T>() => typeof(T).FullName ?? typeof(T).Name;
    }
}
