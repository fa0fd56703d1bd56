/*
 * Approves the transition into the installer's startup-upgrade stage, with ApproveTransition bound
 * to CheckOtherProductsInstalled at construction. It keeps the logger, product instance, message
 * dialogs, main-window controls, UI-thread scheduler and bootstrapper command it is given. It also
 * provides a registry probe that reports whether a product is registered for uninstall per machine
 * or per user.
 */
using System;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper.Automaton;
using Foundation.Installer.Bootstrapper.Presentation.Dialogs;
using Foundation.Installer.Bootstrapper.Presentation.Window;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.Window;
using Microsoft.Win32;

namespace Foundation.Installer.Bootstrapper.Presentation.Services
{
    internal sealed partial class ExplicitUpdateUserPrompt : IStateTransitionApprover
    {
        private readonly ILogger _logger;
        private readonly IProductInstance _productInstance;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IMainWindowClosingPromptOverride _mainWindowClosingPromptOverride;
        private readonly IMainWindowControls _mainWindowControls;
        private readonly IUIThreadScheduler _mainThreadScheduler;
        private readonly IBootstrapperCommand _bootstrapperCommand;

        public ExplicitUpdateUserPrompt(ILogger logger, IProductInstance productInstance, IMessageDialogService messageDialogService, IMainWindowClosingPromptOverride mainWindowClosingPromptOverride,
            IMainWindowControls mainWindowControls, IUIThreadScheduler mainThreadScheduler, IBootstrapperCommand bootstrapperCommand)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(productInstance, nameof(productInstance));
            Check.NotNull(messageDialogService, nameof(messageDialogService));
            Check.NotNull(mainWindowClosingPromptOverride, nameof(mainWindowClosingPromptOverride));
            Check.NotNull(mainWindowControls, nameof(mainWindowControls));
            Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));

            _logger = logger;
            _productInstance = productInstance;
            _messageDialogService = messageDialogService;
            _mainWindowClosingPromptOverride = mainWindowClosingPromptOverride;
            _mainWindowControls = mainWindowControls;
            _mainThreadScheduler = mainThreadScheduler;
            _bootstrapperCommand = bootstrapperCommand;

            // Assigned once here, so the getter-only property returns the same delegate every
            // time.
            ApproveTransition = CheckOtherProductsInstalled;
        }

        /// <summary>
        /// Identifies the stage whose transition this approver decides on.
        /// </summary>
        public InstallerStage InstallerStage => InstallerStage.StartupUpgrade;

        public Func<object, bool> ApproveTransition { get; }

        private bool IsProductInstalled(string product)
        {
            try
            {
                // The product string is used as the subkey name: for product P the key is
                // SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\P.
                string keyName = $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{product}";

                // Both hives are read through the 32-bit registry view, so on 64-bit Windows the
                // HKLM lookup reads the WOW64-redirected branch where 32-bit installers register.
                using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey rk = localMachine.OpenSubKey(keyName))
                {
                    // Detect per-machine products
                    if (rk != null)
                    {
                        // A per-machine entry settles the answer without opening HKCU.
                        return true;
                    }

                    // Detect per-user products
                    using (var currentUser = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))

                    using (RegistryKey hkcuRk = currentUser.OpenSubKey(keyName))
                    {
                        // Reached only when HKLM has no entry, so false here means neither hive
                        // lists the product.
                        return hkcuRk != null;
                    }

                }
            }
            catch (Exception e)
            {
                // Any failure, such as a denied registry read, is logged in full and reported as
                // not installed instead of being thrown to the caller.
                var msg = e.ToString();
                _logger.Log(msg);
                return false;
            }
        }
    }
}
