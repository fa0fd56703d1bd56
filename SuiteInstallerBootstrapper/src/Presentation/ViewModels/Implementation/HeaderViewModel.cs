/*
 * Supplies the window header's commands and contrast flag from its constructor parameters. Close
 * and Minimize forward to the main window controls, Help opens the support FAQ address, and
 * IsContrast reads through to the header options.
 */
using System.Linq.Expressions;
using JetBrains.Annotations;
using Foundation.Sdk.Presentation.Window;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Installer.Bootstrapper.Presentation.Workflows;
using Suite.Installer.Bootstrapper.Services;

using PresentationDiagnostics = System.Diagnostics;
using System;
using System.Collections.Generic;


namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation
{
    /// <summary>
    /// Represents the view model leveraged by a view that will render the application's header.
    /// </summary>
    [UsedImplicitly]
    internal sealed class HeaderViewModel(
        IMainWindowControls mainWindowControls,
        IExternalUrlsSource externalUrlsSource,
        HeaderOptions headerOptions)
        : ViewModel, IHeaderViewModel
    {
        #region Implementation of IHeaderViewModel

        public IPresentationCommand CloseCommand { get; } = new DelegateCommand(mainWindowControls.Close);

        public IPresentationCommand MinimizeCommand { get; } = new DelegateCommand(mainWindowControls.Minimize);

        /// <summary>
        /// The FAQ address is fetched each time Help runs, not when the header is built, and its
        /// absolute URI string is given to Process.Start.
        /// </summary>
        public IPresentationCommand HelpCommand { get; } = new DelegateCommand(() => PresentationDiagnostics::Process.Start(externalUrlsSource.GetSupportFaqUrl().AbsoluteUri));

        public bool IsContrast => headerOptions.IsContrast;

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            // IsContrast has no storage of its own, so this binding relays changes of
            // headerOptions.IsContrast as changes of IsContrast.
            yield return Bind(() => headerOptions.IsContrast, () => IsContrast);
        }

        #endregion
    }
}
