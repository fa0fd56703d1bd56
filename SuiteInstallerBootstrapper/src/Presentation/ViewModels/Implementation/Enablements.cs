/*
 * Reports whether features can be selected. It reads the injected quirks condition on every call
 * instead of caching it.
 */
using Foundation.Annotations;
using Foundation.Installer.Common;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

internal sealed class Enablements
{
    private readonly ICondition _quirksLoggingCondition;
    public Enablements(IQuirksCondition quirksLoggingCondition)
    {
        Check.NotNull(quirksLoggingCondition);
        _quirksLoggingCondition = quirksLoggingCondition;
    }

    public bool CanSelectFeatures() => _quirksLoggingCondition.Condition;
}
