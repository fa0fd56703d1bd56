/*
 * Maps a country code to a display name from the Locations resources, returning "-" for null or
 * empty input.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using static System.Reflection.IntrospectionExtensions;

namespace Suite.Client.Vpn.Presentation.Converters
{
    public static class CountryCodeDescriptionConverter
    {
        public static string Convert(string country)
        {
            if (country == null || string.IsNullOrEmpty(country) || country == "")
            {
                return "-";
            }

            var resourceType = typeof(Suite.Client.Vpn.Presentation.Resources.Locations);
            ResourceManager man = new ResourceManager("Suite.Client.Vpn.Presentation.Resources.Locations",
                resourceType.GetTypeInfo().Assembly);
            // The lookup uses the invariant culture, and a missing key yields the code itself, so
            // "XX" with no entry returns "XX".
            return man.GetString(country, CultureInfo.InvariantCulture) ?? country;
        }
    }
}
