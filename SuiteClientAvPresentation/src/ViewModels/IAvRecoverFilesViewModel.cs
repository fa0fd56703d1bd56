using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The file recovery screen.
    /// </summary>
    public interface IAvRecoverFilesViewModel : IViewModel
    {
    }
}
