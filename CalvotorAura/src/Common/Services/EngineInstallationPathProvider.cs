using System;
using System.IO;

namespace Calvotor.Aura.Common.Services
{
    /// <summary>
    /// The engine installs under Program Files in its vendor's folder, beside its drivers.
    /// </summary>
    public sealed class EngineInstallationPathProvider : IEngineInstallationPathProvider
    {
        public string GetInstallationPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Velraren Software", "Velraren");
        }
    }
}
