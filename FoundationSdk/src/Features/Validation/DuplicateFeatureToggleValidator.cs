/*
 * Finds feature keys that appear more than once in a sequence of toggles and writes one line for
 * each repeat.
 */
using System.Collections.Generic;
using System.Text;
using Foundation.Annotations;
using Foundation.Sdk.Features.Toggling;

namespace Foundation.Sdk.Features.Validation;

/// <summary>
/// Represents a feature policy validator that reports duplicate features.
/// </summary>
internal sealed class DuplicateFeatureToggleValidator : IFeatureToggleValidator
{
    public bool Validate(IEnumerable<IFeatureToggle> toggles, out string details)
    {
        toggles.NotNull(nameof(toggles));

        var sb = new StringBuilder();
        var featureKeys = new HashSet<FeatureKey>();
        foreach (var toggle in toggles)
        {
            // HashSet.Add returns false for a key already seen, so a key that occurs three times
            // produces two lines.
            if (!featureKeys.Add(toggle.FeatureKey))
            {
                sb.AppendLine(string.Format("Found duplicate feature '{0}' policy", toggle.FeatureKey));
            }
        }

        details = sb.ToString();
        // The toggles pass only when no line was written, in which case details is empty.
        return details.Length == 0;
    }
}
