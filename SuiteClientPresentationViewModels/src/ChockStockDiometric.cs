// Obfuscator leftover: the string decryptor the header view model calls. It decodes nothing; it
// gives back the number it is passed, as text.
using System.Globalization;

namespace Suite.Client.Presentation.ViewModels
{
    internal static class ChockStockDiometric
    {
        internal static string FromInt(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
