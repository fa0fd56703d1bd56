/*
 * Read-only threat details: severity and category enums, name and description text, and a
 * learn-more command.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IThreatDetailsViewModel : IViewModel
    {
        ThreatSeverity Severity { get; }

        ThreatCategory Category { get; }

        string Name { get; }

        string Description { get; }

        IPresentationCommand LearnMoreCommand { get; }
    }
}
