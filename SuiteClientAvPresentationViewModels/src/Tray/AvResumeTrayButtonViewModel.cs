/*
 * Supplies a tray button whose command asks the injected IScanControls to resume the scan, always
 * giving AntivirusReason.UI as the reason; order 15 is the highest among these tray buttons.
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
    internal class AvResumeTrayButtonViewModel : ViewModel, IAvResumeTrayButtonViewModel
    {
        public int Order
        {
            get { return 15; }
        }

        public string IconKey
        {
            get { return string.Empty; }
        }

        public string Description
        {
            get { return Language.Knowledge.TrayButtons_AvResume_Description; }
        }

        public IPresentationCommand Command { get; }

        public AvResumeTrayButtonViewModel(IScanControls scanControls)
        {
            Check.NotNull(scanControls, nameof(scanControls));

            // The lambda captures scanControls, so no field is kept, and each execution makes a
            // new ResumeScanAsync call.
            Command = new AsyncCommand(() => scanControls.ResumeScanAsync(AntivirusReason.UI));
        }
    }
}
