/*
 * Builds the onboarding page list from plugin-registered factories and exposes a command that
 * hands an onboarding result to the surrounding workflow. The constructor creates one item view
 * model per factory in the catalog, sorts the items by their Order value, and keeps the resulting
 * sequence as the child Pages collection. BeginCommand reads no page state; it only submits a new
 * OnboardingData to the workflow data acceptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Presentation.Workflows.Main.Onboarding;

namespace Suite.Client.Presentation.ViewModels
{
    internal sealed class OnboardingViewModel : ViewModel, IOnboardingViewModel, INotifyPropertyChanged
    {
        private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
        private readonly IEnumerable<IOnboardingItemViewModel> _viewModels;

        public OnboardingViewModel
            (IPluginCatalog<IFactory<IOnboardingItemViewModel>> onboardingItemRegister,
            IWorkflowDataAcceptor workflowDataAcceptor)
        {
            Check.NotNull(onboardingItemRegister, nameof(onboardingItemRegister));
            Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
            _workflowDataAcceptor = workflowDataAcceptor;

            // Each factory's Create call produces one page, so the order of Pages follows the
            // items' Order values rather than their order in the catalog.
            _viewModels = onboardingItemRegister.Plugins.Select(factory => factory.Create()).OrderBy(x=>x.Order, true);

            BeginCommand = new AsyncCommand(async () =>
            {
                // ConfigureAwait(false) lets the continuation after submission run without
                // returning to the captured context.
                await _workflowDataAcceptor
                    .SubmitAsync(new OnboardingData()).
                    ConfigureAwait(continueOnCapturedContext: false);
            });
        }

        [Child]
        public IEnumerable<IOnboardingItemViewModel> Pages=>_viewModels;

        public IPresentationCommand BeginCommand { get; }
    }
}
