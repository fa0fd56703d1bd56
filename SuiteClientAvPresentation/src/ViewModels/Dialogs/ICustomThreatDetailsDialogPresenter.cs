/*
 * Presenter that shows a threat-details dialog built from one parameters object and returns a bool
 * outcome to the caller.
 */
using Foundation.Common;
using Suite.Common.Av;
using Suite.Common.Communication;

namespace Suite.Client.Av.Presentation.ViewModels.Dialogs
{
    public interface ICustomThreatDetailsDialogPresenter
    {
        bool ShowDialog(CustomThreatDetailsDialogParameters parameters);
    }
}
