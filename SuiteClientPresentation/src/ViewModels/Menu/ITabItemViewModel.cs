/*
 * A tab item that exposes only a Header string.
 */
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels.Menu
{
    public interface ITabItemViewModel : IViewModel
    {
        string Header { get; }
    }
}
