namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
	/// <summary>
	/// The installed version of the drivers' MSI package.
	/// </summary>
	internal interface IDriverPackageInfoProvider : IPackageInfoProvider
	{
	}
}
