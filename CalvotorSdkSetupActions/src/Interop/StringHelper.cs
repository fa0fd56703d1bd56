using System.Runtime.InteropServices;
using System.Text;

namespace Calvotor.Sdk.Setup.Actions.Interop
{
    internal static class StringHelper
    {
        // If null terminated then we automatically size for the null terminating char(s)
        public static byte[] GetBytes(this string value, bool nullTerm = true, CharSet charSet = CharSet.Auto)
        {
            // A one-byte charset is encoded as UTF-8, not the ANSI code page, so non-ASCII text
            // becomes multi-byte.
            return GetBytes(value, (GetCharSize(charSet) == 1) ? Encoding.UTF8 : Encoding.Unicode, nullTerm);
        }

        public static byte[] GetBytes(this string value, Encoding enc, bool nullTerm = true)
        {
            var size = GetCharSize(enc);
            // The byte count comes from the encoding, not the string length; "ab" in UTF-16 with a
            // terminator is 4 + 2 = 6 bytes.
            var result = new byte[enc.GetByteCount(value) + (nullTerm ? size : 0)];
            enc.GetBytes(value, 0, value.Length, result, 0);
            if (nullTerm)
                enc.GetBytes(new char[1], 0, 1, result, result.Length - size);
            return result;
        }

        /// <summary>Gets a character type size from <see cref="CharSet" />.</summary>
        /// <param name="charSet">Character set to retrieve size.</param>
        /// <returns>Size of character</returns>
        public static int GetCharSize(CharSet charSet = CharSet.Auto)
        {
            if (charSet != CharSet.Auto)
                return (charSet == CharSet.Unicode) ? 2 : 1;
            // With Auto, the platform default is used: 2 on Windows.
            return Marshal.SystemDefaultCharSize;
        }

        public static int GetCharSize(Encoding enc)
        {
            // The byte count of a single NUL character gives the terminator width, 1 for UTF-8 and
            // 2 for UTF-16.
            return enc.GetByteCount(new char[1]);
        }
    }
}
