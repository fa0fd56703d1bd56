/*
 * Builds localized scanning header text for the status view and for the banner: the reason picks
 * automatic or manual wording, the pause flag picks the format, and the wording is formatted into
 * it with the current culture.
 */
using System;
using Foundation.Common;
using Foundation.Annotations;
using Suite.Common.Av;
using System.Globalization;

namespace Suite.Client.Av.Presentation
{
    public static class ScanStatusMessageHelper
    {
        #region Public method

        public static string GetMessage(Reason reason, bool isPaused)
        {
            Check.NotNull(reason, nameof(reason));

            String reasonText = reason.IsAutomatic() ? AV_Resources.Scanning_AutomaticReason : AV_Resources.Scanning_ManualReason;

            var strMessageFormat = isPaused ? AV_Resources.Scanning_HeaderFormat_Paused : AV_Resources.Scanning_HeaderFormat;

            return string.Format(CultureInfo.CurrentCulture, strMessageFormat, reasonText);
        }

        public static string GetBannerMessage(Reason reason, bool isPaused)
        {
            Check.NotNull(reason, nameof(reason));

            // The banner uses its own resource pair, so automatic reasons show schedule wording
            // rather than the header's automatic-reason text.
            String reasonText = reason.IsAutomatic() ? AV_Resources.BannerReason_Schedule : AV_Resources.BannerReason_Scanning;

            var strMessageFormat = isPaused ? AV_Resources.BannerHeader_Paused : AV_Resources.BannerHeader;

            return string.Format(CultureInfo.CurrentCulture, strMessageFormat, reasonText);
        }

        #endregion
    }
}
