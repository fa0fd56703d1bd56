// Obfuscator leftover: the string decryptor the obfuscated files call. It decodes nothing; it
// gives back the string it is passed. Internal, compiled once into each project that uses it.
internal static class Ksqb2U3tl4wwhm2Ww77
{
    internal static string RuTEsWvJPcMy6jLO3I4(string value)
    {
        return value;
    }
}
