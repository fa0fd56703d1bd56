using System;
using System.Globalization;

namespace Foundation.Common
{
    /// <summary>
    /// Where the machine is set to be, as its regional settings tell.
    /// </summary>
    public static class GeoLocation
    {
        /// <summary>
        /// Gets the two-letter ISO 3166 code of the country of the current regional settings
        /// (for example "US"); empty when the settings name no country.
        /// </summary>
        public static string CountryCodeIso2
        {
            get
            {
                try
                {
                    return RegionInfo.CurrentRegion.TwoLetterISORegionName;
                }
                catch (ArgumentException)
                {
                    return string.Empty;
                }
            }
        }
    }
}
