/*
 * Installer session contract: getting and setting properties, saving a named binary to a file,
 * checking an InstallRunMode, and logging.
 */
using Microsoft.Deployment.WindowsInstaller;

namespace Calvotor.Sdk.Setup.Actions
{
    public interface ISession
    {
        string GetProperty(string key);
        void SetProperty(string key, string value);

        void SaveBinary(string binary, string file);

        bool GetMode(InstallRunMode mode);

        // Logging
        void Log(string msg);
        void Log(string format, params object[] args);
    }
}
