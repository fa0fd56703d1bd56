using System;
using System.Collections.Generic;
using Foundation.Composition.Lifetimes;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows
{
    /// <summary>
    /// Moves a workflow between its pages and keeps the history for going back.
    /// </summary>
    public interface IWorkflowNavigator
    {
        void Navigate<T>(params ExplicitDependency[] dependencies)
            where T : class, IViewModel;

        /// <summary>
        /// The factory gets the workflow's own dependencies and builds the page.
        /// </summary>
        void Navigate<T>(Func<IEnumerable<ExplicitDependency>, T> factory)
            where T : class, IViewModel;

        bool CanNavigateBack();

        /// <summary>
        /// Goes back to the previous page; with none left the workflow exits.
        /// </summary>
        void NavigateBack();

        void ExitWorkflow();
    }
}
