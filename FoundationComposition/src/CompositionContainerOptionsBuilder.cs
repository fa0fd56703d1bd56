using System.Text;

namespace Foundation.Composition;


/// <summary>
///  Builder for <see cref="CompositionContainerOptions"/>
/// </summary>
public sealed record CompositionContainerOptionsBuilder
{
    /// <inheritdoc cref="CompositionContainerOptions.ValidateOnBuild" />
    public bool? ValidateOnBuild { get; init; }

    /// <inheritdoc cref="CompositionContainerOptions.InspectOnBuild" />
    public bool? InspectOnBuild { get; init; }

    /// <inheritdoc cref="CompositionContainerOptions.InitializeModuleScopeServices" />
    public bool? InitializeModuleScopeServices { get; init; }


    /// <summary>
    ///  Create new <see cref="CompositionContainerOptions"/> based based on <paramref name="template"/> and the current instance.
    /// </summary>
    /// <remarks>
    ///  The erturned <see cref="CompositionContainerOptions"/> instance contains all values from <paramref name="template"/>
    ///  overriden with all non-<see langword="null" /> values from the current instance.
    /// </remarks>
    /// <param name="template">The template to copy existing values from</param>
    public CompositionContainerOptions Build(CompositionContainerOptions template)
    {
        // A null template fails here, before any value is read from it.
        Foundation.Annotations.Check.NotNull(template);

        // Each unset builder value falls back to the template, so a builder with no values set
        // yields a copy of the template's settings.
        var container = new CompositionContainerOptions
        {
#pragma warning disable CS0612
            ValidateOnBuild = ValidateOnBuild ?? template.ValidateOnBuild,
            InspectOnBuild = InspectOnBuild ?? template.InspectOnBuild,
            InitializeModuleScopeServices = InitializeModuleScopeServices ?? template.InitializeModuleScopeServices,
#pragma warning restore CS0612
        };
        return container;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();

        // The output is labelled with the options type name rather than the builder's own name.
        builder.Append(nameof(CompositionContainerOptions));
        builder.Append(" { ");
        // PrintMembers reports whether it wrote any members; the extra space only follows a
        // non-empty list, giving "{ }" when there are none.
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');

        return builder.ToString();
    }
}
