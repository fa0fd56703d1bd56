/*
 * Defines what a view model submits to a workflow: an optional sender and a named action.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Workflows;

internal sealed record SenderData
{
	public SenderData(IViewModel senderViewModel)
	{
		Check.NotNull(senderViewModel, nameof(senderViewModel));
		Sender = senderViewModel;
	}

	public IViewModel Sender { get; }
}

internal record WorkflowData
{
	/// <summary>
	/// Empty has neither a sender nor an action. The cast selects the private constructor over the
	/// record's copy constructor, which a bare null would make ambiguous.
	/// </summary>
	public static readonly WorkflowData Empty = new((SenderData?)null);

	private WorkflowData(SenderData? sender)
	{
		Sender = sender;
	}

	public SenderData? Sender { get; }

	/// <summary>
	/// Set through init, e.g. WorkflowData.From(viewModel) with { Action = WorkflowActions.Install
	/// }; left null, it matches no action in the workflow.
	/// </summary>
	public WorkflowAction? Action { get; init; }

	public static WorkflowData From(IViewModel sender) => new(new SenderData(sender));
}

internal static class WorkflowActions
{
	public static readonly WorkflowAction Install = new(nameof(Install));
	public static readonly WorkflowAction Uninstall = new(nameof(Uninstall));
	public static readonly WorkflowAction Repair = new(nameof(Repair));
	public static readonly WorkflowAction Modify = new(nameof(Modify));
	public static readonly WorkflowAction Configure = new(nameof(Configure));
	public static readonly WorkflowAction UninstallTornetor = new(nameof(UninstallTornetor));
}

/// <summary>
/// Record equality compares the private _action string, so two actions built from the same name are
/// equal, which the workflow's == comparisons depend on.
/// </summary>
internal record WorkflowAction
{
	private readonly string _action;

	public WorkflowAction(string action)
	{
		Check.NotEmpty(action, nameof(action));
		_action = action;
	}
}
