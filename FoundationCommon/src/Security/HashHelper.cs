using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Foundation.Common.Security
{
    public static class HashHelper
    {
        /// <summary>
        /// The SHA-1 hash of a value: of the UTF-8 text of a string, of the bytes of a byte array,
        /// and of the JSON form of anything else (null hashes as the JSON "null").
        /// </summary>
        public static Hash160 GetHash(object? value)
        {
            byte[] data = value switch
            {
                byte[] bytes => bytes,
                string text => Encoding.UTF8.GetBytes(text),
                _ => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)),
            };

            using var sha1 = SHA1.Create();
            return new Hash160(sha1.ComputeHash(data));
        }
    }
}
