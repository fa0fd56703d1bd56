/*
 * Holds the application's single main window and exposes window and taskbar operations on it.
 * Every operation does nothing until SetMainWindow is called, and that call is allowed only once.
 * While a window is set, its Closing event is forwarded to the injected closing handler, and
 * Dispose detaches that subscription. The Show variants also restore the normal window state, and
 * activation briefly sets Topmost to bring the window forward.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Shell;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Sdk.Presentation.Extensions;

namespace Foundation.Sdk.Presentation.Window
{
    public sealed class MainWindowHolder : IMainWindowControls, ITaskBarControls, IDisposable
    {
        #region Fields

        private readonly IMainWindowClosingHandler _mainWindowClosingHandler;
        private System.Windows.Window _mainWindow;

        #endregion

        #region Constructors

        public MainWindowHolder(IMainWindowClosingHandler mainWindowClosingHandler)
        {
            _mainWindowClosingHandler = mainWindowClosingHandler;
        }

        #endregion

        #region Public Methods

        public void Dispose()
        {
            // Dispose only unsubscribes; it neither closes the window nor clears the field, so
            // SetMainWindow still throws afterward.
            if (_mainWindow is not null)
            {
                _mainWindow.Closing -= OnMainWindowClosing;
            }
        }

        public void SetMainWindow(System.Windows.Window window)
        {
            Check.NotNull(window, nameof(window));

            // A second call throws even for the same window, which also prevents Closing from
            // being subscribed twice.
            if (_mainWindow is not null)
            {
                throw new InvalidOperationException("A main window has already been set. Only one main window is supported.");
            }

            _mainWindow = window;
            _mainWindow.Closing += OnMainWindowClosing;
        }

        public void Minimize()
        {
            if (_mainWindow is not null)
            {
                _mainWindow.WindowState = WindowState.Minimized;
            }
        }

        public void ToggleVisibility()
        {
            if (_mainWindow is not null)
            {
                // A window that is not visible, whether hidden or never shown, is shown, restored
                // to normal and activated.
                if (_mainWindow.IsVisible)
                {
                    Hide();
                }
                else
                {
                    ShowAndActivate();
                }
            }
        }

        public void ToggleTopmost()
        {
            if (_mainWindow is not null)
            {
                _mainWindow.Topmost = !_mainWindow.Topmost;
            }
        }

        public void Hide()
        {
            _mainWindow?.Hide();
        }

        public void ShowAndActivate()
        {
            Show(safe: false);
            Activate();
        }

        public void ShowSafeAndActivate()
        {
            Show(safe: true);
            Activate();
        }

        public void Close()
        {
            _mainWindow?.Close();
        }

        public void Show()
        {
            Show(safe: false);
        }

        public void SetProgress(TaskbarProgressState state, Percentage progress, string description)
        {
            // The call is dropped, not queued, until the window has loaded.
            if (_mainWindow is { IsLoaded: true })
            {
                // Reuses the existing TaskbarItemInfo when there is one, otherwise creates a new
                // one.
                var taskbarItemInfo = _mainWindow.TaskbarItemInfo ?? new TaskbarItemInfo();
                // The cast maps by numeric value, so TaskbarProgressState members must line up
                // with TaskbarItemProgressState members.
                taskbarItemInfo.ProgressState = (TaskbarItemProgressState)state;
                // WPF reads ProgressValue as a fraction from 0 to 1, so the normalized value is
                // passed.
                taskbarItemInfo.ProgressValue = progress.Normalized;
                taskbarItemInfo.Description = description;
                _mainWindow.SafeSetTaskbarItemInfo(taskbarItemInfo);
            }
        }

        #endregion

        #region Private Methods

        private void Activate()
        {
            // Activation is skipped for a window that has not loaded.
            if (_mainWindow is { IsLoaded: true })
            {
                _mainWindow.Activate();
                // Setting Topmost to true and then back to false raises the window in the z-order
                // without leaving it always on top.
                _mainWindow.Topmost = true;
                _mainWindow.Topmost = false;
            }
        }

        private void OnMainWindowClosing(object _, CancelEventArgs e)
        {
            // The handler may set e.Cancel to keep the window open.
            _mainWindowClosingHandler.HandleClosing(e);
        }

        private void Show(bool safe)
        {
            if (_mainWindow is not null)
            {
                try
                {
                    // In safe mode an InvalidOperationException from Show is swallowed and the
                    // method goes on; otherwise it propagates to the caller.
                    _mainWindow.Show();
                }
                catch (InvalidOperationException) when (safe)
                {
                }

                // Runs whenever a window is set and Show did not throw, including after a
                // swallowed failure, so a minimized or maximized window comes back at normal size.
                _mainWindow.WindowState = WindowState.Normal;
            }
        }

        #endregion
    }
}
