/*
 * Holds four settable string callbacks for kinds of activation, plus HandleDeepLink, which takes
 * the raw link text.
 */
using System;

namespace Suite.Client.Presentation.DeepLink
{
    public interface IDeepLinkHandlerService
    {
        /// <summary>
        /// Each callback is a property, so assigning with = replaces any earlier handler.
        /// </summary>
        Action<string> OnLicenseActivation { get; set; }
        Action<string> OnEmailActivation { get; set; }
        Action<string> OnSharedLicenseActivation { get; set; }
        Action<string> OnLoginCodeActivation { get; set; }

        void HandleDeepLink(string deepLink);
    }
}
