// Obfuscator leftover: the string decryptor the obfuscated files call. It decodes nothing; it
// gives back the number it is passed, as text. Internal, compiled once into each project.
using System.Globalization;

namespace SG9KiyIbtdgGDf12qr
{
    internal static class z2jc63fLkugS1X8Q9N
    {
        internal static string tE1kD1vbB(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
