using Foundation.Common;
using Foundation.Networking.Web;

namespace Suite.Client.Vpn.UserIP
{
    /// <summary>
    /// Provides information about user ip address.
    /// </summary>
    public interface IUserIPInformationService
    {
        /// <summary>
        /// Raised when the user IP information is changed.
        /// </summary>
        event ValueEventHandler<IIPInformation> UserIPInformationChanged;

        /// <summary>
        /// Gets the latest information about user IP address.
        /// </summary>
        IIPInformation UserIPInformation { get; }
    }
}
