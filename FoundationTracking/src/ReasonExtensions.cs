using System;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;

// ReSharper disable InvertIf

namespace Foundation.Tracking;

/// <summary>
///     Reason extensions.
/// </summary>
public static class ReasonExtensions
{
    /// <summary>
    ///     Split a reason in semantic parts.
    /// </summary>
    /// <param name="reason">The reason.</param>
    /// <param name="reportingReason">The reporting reason.</param>
    /// <param name="reasonDetail">The reason detail.</param>
    public static void Deconstruct(this Reason reason, out string reportingReason, out string? reasonDetail)
    {
        Check.NotNull(reason, nameof(reason));

        reportingReason = reason.ToReportingFormat();
        reasonDetail = reason.Detail;
    }

    /// <summary>
    ///     Reformat as prefixed string.
    /// </summary>
    /// <param name="reason">The reason.</param>
    /// <returns>
    ///     A prefixed string representation.
    /// </returns>
    public static string ToReportingFormat(this Reason reason)
    {
        Check.NotNull(reason, nameof(reason));

        var triggerPrefix = reason.Trigger switch
        {
            Reason.ReasonTrigger.Ui => "ui_",
            Reason.ReasonTrigger.Computation => "compute_",
            _ => string.Empty
        };

        // The name is lower-cased, so parsing this string back gives a lower-case name, not the
        // original casing.
        return triggerPrefix + reason.Name.ToLowerInvariant();
    }

    /// <summary>
    ///     Interprets a serialized representation in semantic reason structure.
    /// </summary>
    /// <param name="reason">The reason string.</param>
    /// <returns>
    ///     An instance of <see cref="Reason" />.
    /// </returns>
    public static Reason Parse(string reason)
    {
        Check.NotNull(reason, nameof(reason));

        // Only the first segment is taken as the trigger, so "ui_save_all" parses to name
        // "save_all" with trigger Ui.
        var split = reason.Split('_');

        // With a prefix other than "ui" or "compute", the first segment is still dropped:
        // "foo_bar" becomes name "bar" with Unknown trigger.
        if (split.Length > 1)
        {
            var prefix = split[0];

            var trigger = prefix switch
            {
                "ui" => Reason.ReasonTrigger.Ui,
                "compute" => Reason.ReasonTrigger.Computation,
                _ => Reason.ReasonTrigger.Unknown
            };

            var name = string.Join("_", split.Skip(1));
            return new Reason(name, trigger);
        }

        // Strings without an underscore keep their whole text as the name.
        return new Reason(reason, Reason.ReasonTrigger.Unknown);
    }
}
