namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
	/// <summary>
	/// The installed version of the engine's MSI package.
	/// </summary>
	internal interface IEnginePackageInfoProvider : IPackageInfoProvider
	{
	}
}
