/*
 * Onboarding view model with three commands, to schedule a scan, start one or skip; it exposes no
 * state alongside them.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Common.Scheduling;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IAvOnboardingViewModel : IViewModel
    {
        IPresentationCommand ScheduleScanCommand { get; }

        IPresentationCommand StartScanCommand { get; }

        IPresentationCommand SkipCommand { get; }
    }
}
