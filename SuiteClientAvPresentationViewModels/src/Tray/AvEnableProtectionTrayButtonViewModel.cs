/*
 * Supplies a tray button whose command calls EnableAsync on the injected IOnAccessScanManager,
 * with a fixed order of 10, a fixed icon key and a localized description.
 */
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Av;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels.Tray
{
    internal class AvEnableProtectionTrayButtonViewModel : ViewModel, IAvEnableProtectionTrayButtonViewModel
    {
        public int Order
        {
            get { return 10; }
        }

        public string IconKey
        {
            get { return "power-off-solid"; }
        }

        public string Description
        {
            get { return Language.Knowledge.TrayButtons_AvEnableProtection_Description; }
        }

        public IPresentationCommand Command { get; }

        public AvEnableProtectionTrayButtonViewModel(IOnAccessScanManager accessScanSettings)
        {
            // The check runs before the EnableAsync method group is bound to this instance.
            Check.NotNull(accessScanSettings, nameof(accessScanSettings));

            // The method group captures the manager, so no field is needed to keep it for later
            // executions.
            Command = new AsyncCommand(accessScanSettings.EnableAsync);
        }
    }
}
