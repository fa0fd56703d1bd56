/*
 * Holds the constant target code for this platform's tracking.
 */
namespace Foundation.Tracking.AuraPlatform
{
    public static class AuraPlatformDefs
    {
        public const string Target = "AP";
    }
}
