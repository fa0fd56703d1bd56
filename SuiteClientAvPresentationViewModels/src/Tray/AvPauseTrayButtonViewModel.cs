/*
 * Supplies a tray button whose command asks the injected IScanControls to pause the scan, always
 * giving AntivirusReason.UI as the reason; order 14 places it between the progress button (12) and
 * the resume button (15).
 */
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Av;
using Suite.Client.Presentation.ViewModels;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.ViewModels.Tray
{
    internal class AvPauseTrayButtonViewModel : ViewModel, IAvPauseTrayButtonViewModel
    {
        public int Order
        {
            get { return 14; }
        }

        public string IconKey
        {
            get { return string.Empty; }
        }

        public string Description
        {
            get { return Language.Knowledge.TrayButtons_AvPause_Description; }
        }

        public IPresentationCommand Command { get; }

        public AvPauseTrayButtonViewModel(IScanControls scanControls)
        {
            Check.NotNull(scanControls, nameof(scanControls));

            // The lambda captures scanControls, so no field is kept, and each execution makes a
            // new PauseScanAsync call.
            Command = new AsyncCommand(() => scanControls.PauseScanAsync(AntivirusReason.UI));
        }
    }
}
