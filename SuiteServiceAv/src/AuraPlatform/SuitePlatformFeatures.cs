/*
 * Defines the one feature key shared by the antivirus event factory and tracker plugin.
 */
using Suite.Service.AuraPlatform;

namespace Suite.Service.Av.AuraPlatform
{
    internal static class SuitePlatformFeatures
    {
        public static readonly SuiteFeature Antivirus = new SuiteFeature("ACTIVE_PROTECTION");
    }
}
