/*
 * Education info view model with an IsActive flag and a single command; the view can set neither.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IAvEducationInfoViewModel : IViewModel
    {
        bool IsActive { get; }

        IPresentationCommand Command { get; }
    }
}
