/*
 * Lists the XAML resource dictionaries with the base control styles this module contributes.
 * GetResourceUris overrides a PresentationModuleResource member, and each entry is a path relative
 * to this module passed through BuildUri.
 */
using Foundation.Sdk.Presentation.Resources;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Suite.Client.Presentation.Views.Themes.Controls.Base
{
    sealed class BaseControlsResource : PresentationModuleResource
    {
        /// <summary>
        /// A new array is built on every call. The list also includes the Custom/Setting dictionary
        /// beside the base controls, and a new control style needs its path added here.
        /// </summary>
        protected override IEnumerable<Uri> GetResourceUris() => new Uri[]
        {
            BuildUri("CheckBox/CheckBox.xaml"),
            BuildUri("ComboBox/ComboBox.xaml"),
            BuildUri("ContextMenu/ContextMenu.xaml"),
            BuildUri("DataGrid/DataGrid.xaml"),
            BuildUri("GroupBox/GroupBox.xaml"),
            BuildUri("HyperlinkButton/HyperlinkButton.xaml"),
            BuildUri("Label/SuiteLabel.xaml"),
            BuildUri("MenuButton/MenuButton.xaml"),
            BuildUri("Scroller/DragScrollingResources.xaml"),
            BuildUri("ScrollBar/ScrollBar.xaml"),
            BuildUri("ScrollViewer/ScrollViewer.xaml"),
            BuildUri("Stepper/Stepper.xaml"),
            BuildUri("StepperHeaderButton/StepperHeaderButton.xaml"),
            BuildUri("Switch/Switch.xaml"),
            BuildUri("TabControl/TabControl.xaml"),
            BuildUri("TextBox/TextBox.xaml"),
            BuildUri("Toolbar/Toolbar.xaml"),
            BuildUri("ToolBarTray/ToolBarTray.xaml"),
            BuildUri("Custom/Setting.xaml")
        };
    }
}
