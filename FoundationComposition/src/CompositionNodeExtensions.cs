using System.Diagnostics.CodeAnalysis;


namespace Foundation.Composition;


/// <summary>
///  Extension methods for <see cref="ICompositionNode"/>.
/// </summary>
public static class CompositionNodeExtensions
{
    /// <summary>
    ///  Creates a child node for the current composition node.
    /// </summary>
    /// <param name="compositionNode">The current node.</param>
    /// <param name="name">The name of the child node.</param>
    [SuppressMessage("Major Code Smell", "S2436:Types and methods should not have too many generic parameters", Justification = "Builder pattern")]
    public static ICompositionContainerBuilder CreateChild(this ICompositionNode compositionNode, string name)
    {
        Foundation.Annotations.Check.NotNull(compositionNode);

        // Passing a filter that accepts everything gives the child the same registrations an
        // unfiltered child would see.
        return compositionNode.CreateChild(name, new AcceptAllFilter());
    }

    /// <summary>
    ///  Registration filter that accepts every registration.
    /// </summary>
    private sealed class AcceptAllFilter : ICompositionRegistrationFilter
    {
        public bool Filter(ICompositionRegistration registration)
        {
            // Every registration passes, whatever its content.
            return true;
        }
    }
}
