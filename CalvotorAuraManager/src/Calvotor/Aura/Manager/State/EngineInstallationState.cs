namespace Calvotor.Aura.Manager.State
{
	public enum EngineInstallationState
	{
		NotInstalled,
		/// <summary>
		/// Distinct from NotInstalled: the engine is present but its version cannot be used.
		/// </summary>
		IncompatibleVersion,
		Installed,
		/// <summary>
		/// Not yet worked out.
		/// </summary>
		Unknown,
		Uninstalled = NotInstalled,
		Registered = Installed
	}
}
