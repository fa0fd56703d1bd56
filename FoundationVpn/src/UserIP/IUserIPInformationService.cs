using Foundation.Common;
using Foundation.Networking.Web;

namespace Foundation.Vpn.UserIP
{
    /// <summary>
    /// The public address the user is seen with, which changes as the VPN connects and disconnects.
    /// </summary>
    public interface IUserIPInformationService
    {
        event ValueEventHandler<IIPInformation> UserIPInformationChanged;

        IIPInformation UserIPInformation { get; }
    }
}
