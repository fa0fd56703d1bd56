namespace Calvotor.Aura.Common.Services
{
    /// <summary>
    /// Gives the folder the Aura engine is installed in.
    /// </summary>
    public interface IEngineInstallationPathProvider
    {
        string GetInstallationPath();
    }
}
