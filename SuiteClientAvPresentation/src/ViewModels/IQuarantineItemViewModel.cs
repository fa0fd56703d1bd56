/*
 * One threat entry: display name, the underlying ThreatInfo, a severity flag, and delete, ignore
 * and details commands. The quarantine, scan-result and scan-report screens all reuse this same
 * item contract.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IQuarantineItemViewModel : IViewModel
    {
        string Name { get; }

        ThreatInfo Threat { get; }

        bool IsSevere { get; }

        IPresentationCommand DeleteCommand { get; }

        IPresentationCommand IgnoreCommand { get; }

        IPresentationCommand DetailsCommand { get; }
    }
}
