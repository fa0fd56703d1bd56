using System.IO;
using Foundation.Annotations;

namespace Foundation.Common.IO
{
    /// <summary>
    /// The memory streams the product works in, all from one place.
    /// </summary>
    public static class MemoryStreamManager
    {
        public static MemoryStream GetStream()
        {
            return new MemoryStream();
        }

        public static MemoryStream GetStream(int capacity)
        {
            return new MemoryStream(capacity);
        }

        /// <summary>
        /// A stream over a copy of the bytes, positioned at the start.
        /// </summary>
        public static MemoryStream GetStream(byte[] data)
        {
            Check.NotNull(data, nameof(data));

            var stream = new MemoryStream(data.Length);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
            return stream;
        }
    }
}
