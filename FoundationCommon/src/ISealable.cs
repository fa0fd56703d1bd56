namespace Foundation.Common
{
    /// <summary>
    /// An object that can be made unchangeable.
    /// </summary>
    public interface ISealable
    {
        /// <summary>
        /// Gets whether the object can no longer be changed.
        /// </summary>
        bool IsSealed { get; }

        /// <summary>
        /// Makes the object unchangeable.
        /// </summary>
        void Seal();
    }
}
