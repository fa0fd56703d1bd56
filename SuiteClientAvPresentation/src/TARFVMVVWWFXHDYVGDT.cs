// Obfuscator leftover: the string decryptor the antivirus workflows call. It decodes nothing; it
// gives back the number it is passed, as text.
using System.Globalization;

internal static class TARFVMVVWWFXHDYVGDT
{
    internal static string HY2EHcDEwhKZHGNNLa(int value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }
}
