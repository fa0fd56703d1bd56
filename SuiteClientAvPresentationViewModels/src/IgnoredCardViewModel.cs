/*
 * Backs a card that shows how many whitelist entries exist and opens a workflow that carries this
 * card's data. The count is read live from the whitelist, and its subscription is tied to
 * Items.Count.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal sealed class IgnoredCardViewModel : ViewModel, IIgnoredCardViewModel
    {
        private readonly IWhitelist Whitelist;
        private readonly IPresentationCommand OpenPresentationCommand;

        public IgnoredCardViewModel(IWhitelist whitelist, IWorkflowDataAcceptor workflowDataAcceptor)
        {
            Check.NotNull(whitelist, nameof(whitelist));

            Whitelist = whitelist;
            // The command is built once, but WorkflowData.From(this) runs on each execution, so
            // every submission is made from the card as it is at that moment.
            OpenPresentationCommand =
                new AsyncCommand(() => workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)));
        }

        public IPresentationCommand OpenCommand => OpenPresentationCommand;

        public int IgnoredCount => Whitelist.Items.Count;

        protected override IEnumerable<System.IDisposable> ProvideSubscriptions()
        {
            yield return Bind(
                () => Whitelist.Items.Count,
                () => IgnoredCount);
        }
    }
}
