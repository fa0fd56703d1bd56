namespace Foundation.Common
{
    /// <summary>
    /// An object that can copy itself.
    /// </summary>
    /// <typeparam name="T">The type of the copy.</typeparam>
    public interface ICloneable<out T>
    {
        /// <summary>
        /// Creates a copy of the object.
        /// </summary>
        T Clone();
    }
}
