namespace Suite.Diagnostics.Presentation.ViewModels
{
	using Foundation.Sdk.Presentation.Composition;

	/// <summary>
	/// Left empty on purpose; the base component supplies all registration for this assembly.
	/// </summary>
	public sealed class DiagnosticsViewModelsComponent: ViewModelsComponent
	{
	}
}
