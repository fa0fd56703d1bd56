/*
 * One drive entry with label and letter text and a settable IsSelected flag for two-way binding.
 */
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IDriveInstanceViewModel : IViewModel
    {
        string DriveLabel { get; }

        string DriveLetter { get; }

        bool IsSelected { get; set; }
    }
}
