/*
 * Declared as the extension module Suite.Presentation, it registers the presentation layer's parts
 * with the composition registrar. It adds the system dialogs component and binds SuiteApplication
 * as a singleton behind both IApplication and IApplicationControls. It also registers the header,
 * menu and update registrars as singletons. Brand, theme, font and control resources are appended
 * to the IModuleResource collection. The main-region navigation service, tray icon and shortcut
 * manager are appended to the IContainerScopeService collection, and the tray icon and the
 * WinForms NotifyIcon it wraps are also registered as singletons.
 */
using Foundation.Composition;
using Foundation.Sdk;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Composition.Resources;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Header;
using Suite.Client.Presentation.ViewModels.Menu;
using Suite.Client.Presentation.ViewModels.Update;
using Suite.Client.Presentation.Views.Attached;
using Suite.Client.Presentation.Views.Auxiliary;
using Suite.Client.Presentation.Views.Dialogs;
using Suite.Client.Presentation.Views.Navigation;
using Suite.Client.Presentation.Views.Themes.Controls.Base;
using Suite.Client.Presentation.Views.Themes.Controls.Custom;
using Suite.Client.Presentation.Views.Themes.Theme;
using Suite.Client.Presentation.Views.Themes.Theme.Brand;
using Suite.Client.Presentation.Views.Themes.Theme.Fonts;
using System.Windows.Forms;

namespace Suite.Client.Presentation.Views
{
    [ExtensionModule( "Suite.Presentation" )]
    public sealed class SuiteViewsComponent
        : ViewsComponent
    {
        protected override void OnRegister( ICompositionRegistrar registrar )
        {
            // Dialog System Component
            registrar.AddComponent<SystemDialogsComponent>();

            // IApplication
            registrar.RegisterSingleton<IApplication, IApplicationControls, SuiteApplication>();

            // Registrators
            registrar.RegisterSingleton<IHeaderRegistrar, HeaderRegistrar>();
            registrar.RegisterSingleton<IMenuRegistrar, MenuRegistrar>();
            registrar.RegisterSingleton<IUpdateRegistrar, UpdateRegistrar>();

            // Resources
            registrar.AppendToSingletonCollection<IModuleResource, BrandThemeResource>();
            // The five resources are appended one call at a time, brand theme first and custom
            // controls last, so any consumer that walks the collection in insertion order sees
            // them in that sequence.
            registrar.AppendToSingletonCollection<IModuleResource, ThemeResource>();
            registrar.AppendToSingletonCollection<IModuleResource, FontsThemeResource>();
            registrar.AppendToSingletonCollection<IModuleResource, BaseControlsResource>();
            registrar.AppendToSingletonCollection<IModuleResource, CustomControlsResource>();

            // Services
            registrar.AppendToSingletonCollection<IContainerScopeService, MainRegionNavigationService>();
            // TrayIcon appears both in this collection and as its own singleton below. Its
            // Initialize builds the tray menu and shows the icon, and its Dispose detaches its
            // handlers and disposes the icon.
            registrar.AppendToSingletonCollection<IContainerScopeService, TrayIcon>();
            registrar.AppendToSingletonCollection<IContainerScopeService, ShortcutManager>();

            // Tray
            registrar.RegisterSingleton<NotifyIcon>();
            // The NotifyIcon singleton is there so the container can supply the WinForms icon that
            // TrayIcon's constructor requires; TrayIcon disposes that icon in its own Dispose.
            registrar.RegisterSingleton<TrayIcon>();
        }
    }
}
