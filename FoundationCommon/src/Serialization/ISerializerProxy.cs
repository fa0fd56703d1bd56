using System.IO;

namespace Foundation.Common.Serialization
{
    /// <summary>
    /// Reads objects of one type in one markup.
    /// </summary>
    public interface ISerializerProxy<out T>
    {
        /// <exception cref="System.Runtime.Serialization.SerializationException">The stream does not hold a <typeparamref name="T"/>.</exception>
        T ReadObject(Stream stream);
    }
}
