using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.Workflows;

/// <summary>
/// Represents a set of configuration settings to send to the workflow via the workflow manager.  Specific workflows may
/// use subsets of this configuration, and may optionally expose subclasses describing the same.
/// </summary>
public record WorkflowData
{
    /// <summary>
    /// Gets an empty instance.
    /// </summary>
    public static readonly WorkflowData Empty = new((IViewModel)null!);

    /// <summary>
    /// Private so instances come only from Empty or From, which keeps Sender as the one
    /// constructor-set value.
    /// </summary>
    private WorkflowData(IViewModel sender)
    {
        // Sender may be null, as Empty shows, so readers must handle a missing view model.
        this.Sender = sender;
    }

    /// <summary>
    /// Gets the view model from which the request to invoke a workflow was made.
    /// </summary>
    public IViewModel? Sender { get; }

    /// <summary>
    /// Gets the action to execute.
    /// </summary>
    public WorkflowAction? Action { get; init; } = null;

    /// <summary>
    /// Creates a new workflow configuration instance from the view model sending the request.
    /// </summary>
    /// <param name="sender">The view model from which the request to invoke a workflow was made.</param>
    /// <returns>A new workflow configuration instance.</returns>
    public static WorkflowData From(IViewModel sender) => new(sender);
}

/// <summary>
/// Represents an arbitrary action a <see cref="WorkflowData" /> specifies.
/// </summary>
public record WorkflowAction
{
    /// <summary>
    /// Kept private and exposed by no member; since records compare field by field, two actions
    /// built from the same string compare equal.
    /// </summary>
    private readonly string action;

    public WorkflowAction(string action)
    {
        this.action = action;
    }
}
