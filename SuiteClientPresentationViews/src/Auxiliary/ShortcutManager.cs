/*
 * Binds the Debug and Topmost commands at class level to every WPF Window, so running either
 * command in any window reaches the injected services. Debug asks the debug info service for debug
 * info, and Topmost toggles the main window's topmost state. Nothing is bound until Initialize
 * runs, so the commands have no handler before that call.
 */
using System.Windows;
using System.Windows.Input;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Presentation.Window;
using Suite.Client.Debugging;

namespace Suite.Client.Presentation.Views.Auxiliary
{
    [UsedImplicitly]
    internal sealed class ShortcutManager : IContainerScopeService
    {
        private readonly IDebugInfoService _debugInfoService;
        private readonly IMainWindowControls _mainWindowControls;

        public ShortcutManager([NotNull] IDebugInfoService debugInfoService,
            [NotNull] IMainWindowControls mainWindowControls)
        {
            // Both services are checked before assignment, so the two handlers can call them
            // without null checks.
            Check.NotNull(debugInfoService, nameof(debugInfoService));
            Check.NotNull(mainWindowControls, nameof(mainWindowControls));
            _debugInfoService = debugInfoService;
            _mainWindowControls = mainWindowControls;
        }

        public void Initialize()
        {
            // A class binding on Window covers every window instance, including ones created
            // later, so the command is handled wherever it routes up to a Window.
            CommandManager.RegisterClassCommandBinding(typeof(System.Windows.Window),
                new CommandBinding(Shortcuts.Debug, OnDebugInfoShortcutExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(System.Windows.Window),
                new CommandBinding(Shortcuts.Topmost, OnTopmostShortcutExecuted));
        }

        private void OnDebugInfoShortcutExecuted(object d, ExecutedRoutedEventArgs e)
        {
            _debugInfoService.RequestDebugInfo();
        }

        private void OnTopmostShortcutExecuted(object d, ExecutedRoutedEventArgs e)
        {
            _mainWindowControls.ToggleTopmost();
        }
    }
}
