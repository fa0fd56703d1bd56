/*
 * Registers the bootstrapper's brand, theme, font and control resources as module resources, then
 * runs the base views component's own registration.
 */
using Foundation.Composition;
using Foundation.Sdk.Composition.Resources;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.Themes.Controls.Base;
using Suite.Installer.Bootstrapper.Presentation.Themes.Controls.Custom;
using Suite.Installer.Bootstrapper.Themes.Theme;
using Suite.Installer.Bootstrapper.Themes.Theme.Brand;
using Suite.Installer.Bootstrapper.Themes.Theme.Fonts;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

public sealed class BootstrapperViewsComponent : ViewsComponent
{
	protected override void OnRegister(ICompositionRegistrar registrar)
	{
		// Each call appends to the same IModuleResource singleton collection instead of replacing
		// it, so all five resource types are registered side by side.
		registrar.AppendToSingletonCollection<IModuleResource, BrandThemeResource>();
		registrar.AppendToSingletonCollection<IModuleResource, ThemeResource>();
		registrar.AppendToSingletonCollection<IModuleResource, FontsThemeResource>();
		registrar.AppendToSingletonCollection<IModuleResource, BaseControlsResource>();
		registrar.AppendToSingletonCollection<IModuleResource, CustomControlsResource>();
		// Base registration runs last, after the five resources have been appended.
		base.OnRegister(registrar);
	}
}
