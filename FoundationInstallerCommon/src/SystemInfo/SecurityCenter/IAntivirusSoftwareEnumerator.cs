using System.Collections.Generic;

namespace Foundation.Installer.Common.SystemInfo.SecurityCenter
{
    /// <summary>
    /// Lists the antivirus products the security center knows of.
    /// </summary>
    public interface IAntivirusSoftwareEnumerator
    {
        IAsyncEnumerable<AntivirusProduct> Enumerate();
    }
}
