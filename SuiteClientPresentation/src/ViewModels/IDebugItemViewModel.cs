using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels
{
    /// <summary>
    /// One item of the debug view; each plugin adds its own through the debug item catalog.
    /// </summary>
    public interface IDebugItemViewModel : IViewModel
    {
    }
}
