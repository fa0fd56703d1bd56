/*
 * Shows an update wall whose title, subtitle, description and footer are read straight from the
 * injected UpdateWall content. Each content action is wrapped once, during construction, in a
 * small action view model that holds a command built by the action command factory. The back
 * command submits this view model as workflow data and can execute only when the wall is not a
 * blocker. Header is an externally supplied child with a private setter and is not assigned in
 * this class.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Bcl;
using Foundation.Common.Data;
using Foundation.Common.Extensions;
using Foundation.Composition.Annotations;
using Foundation.Diagnostics;
using Foundation.Promotions;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.Markdown;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Presentation.Actions;
using Suite.Client.Presentation.ViewModels.Header;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Presentation.ViewModels
{
    internal sealed class UpdateWallViewModel : ViewModel,
        IUpdateWallViewModel
    {
        /// <summary>
        /// An immutable holder that pairs an action's id and text with the command created for it,
        /// and returns only the values it was given.
        /// </summary>
        [NonComposable]
        private sealed class PromotionsActionViewModel : ViewModel,
            IActionViewModel
        {
            private readonly IPresentationCommand _actionCommand;

            private readonly string _id;

            private readonly string _text;

            public PromotionsActionViewModel(IPresentationCommand actionCommand, string id, string text)
            {
                _actionCommand = actionCommand;
                _id = id;
                _text = text;
            }

            public IPresentationCommand ActionCommand => _actionCommand;

            public string Id => _id;

            public string Text => _text;
        }
        private readonly UpdateWall _updateWall;

        public UpdateWallViewModel(
            [NotNull] IHyperlinkHandler hyperlinkHandler,
            [NotNull] IActionCommandFactory actionCommandFactory,
            [NotNull] UpdateWall updateWall,
            [NotNull] IWorkflowDataAcceptor workflowDataAcceptor
        )
        {
            _updateWall = Check.NotNull(updateWall, nameof(updateWall));

            HyperlinkHandler = Check.NotNull(hyperlinkHandler, nameof(hyperlinkHandler));
            // The actions are projected once, so later changes to the content's action list are
            // not reflected; for example, three content actions give three wrappers, each with a
            // command from actionCommandFactory.Create.
            Actions = _updateWall.Content.Actions.Select(action => new PromotionsActionViewModel(actionCommandFactory.Create(action), action.Id, action.Text))
                .ToReadOnlyCollection(_updateWall.Content.Actions.Count);
            // For a blocking wall the back command cannot execute. Otherwise it submits
            // WorkflowData built from this view model to the workflow acceptor.
            BackCommand = new AsyncCommand(() => workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)), () => !_updateWall.IsBlocker);
        }

        [Child]
        [Externally]
        public IHeaderViewModel Header { get; private set; }

        public IHyperlinkHandler HyperlinkHandler { get; }

        [Child]
        public IEnumerable<IActionViewModel> Actions { get; }

        public IPresentationCommand BackCommand { get; }

        /// <summary>
        /// This is the same flag that disables BackCommand, exposed so the view can read it.
        /// </summary>
        public bool IsBlocker => _updateWall.IsBlocker;

        public string Title => _updateWall.Content.Title;

        public string Subtitle => _updateWall.Content.Subtitle;

        public string Description => _updateWall.Content.Description;

        public string Footer => _updateWall.Content.Footer;
    }
}
