namespace Suite.Client.Av.Presentation.Views {
    [Foundation.Sdk.Presentation.Composition.DataTemplateAttribute(typeof(Suite.Client.Av.Presentation.ViewModels.IScheduleFirstScanViewModel))]
    public class ScheduleFirstScanView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        private bool _contentLoaded;
        public ScheduleFirstScanView() {
            this.InitializeComponent();
        }
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Suite.Client.Av.Presentation.Views;component/scheduling/views/schedulefirs" +
                    "tscanview.xaml", System.UriKind.Relative);
            #line 1 "..\..\..\Scheduling\Views\ScheduleFirstScanView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            #line default
            #line hidden
        }
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
    [Foundation.Sdk.Presentation.Composition.DataTemplateAttribute(typeof(Suite.Client.Av.Presentation.ViewModels.IScheduleScanSettingsContentViewModel))]
    public class ScheduleScanSettingsContentView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {

        private bool _contentLoaded;

        public ScheduleScanSettingsContentView() {
            this.InitializeComponent();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Suite.Client.Av.Presentation.Views;component/scheduling/views/schedules" +
                    "cansettingscontentview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Scheduling\Views\ScheduleScanSettingsContentView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }

        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}
namespace Suite.Client.Av.Presentation.Views.Validation {

    public class EmptyTextValidationRule : System.Windows.Controls.ValidationRule {
        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo) {
            if (value == null || Foundation.Common.Extensions.EnumerableExtensions.IsNullOrEmpty(value.ToString())) {
                return (new System.Windows.Controls.ValidationResult(false, string.Empty));
            }
            return System.Windows.Controls.ValidationResult.ValidResult;
        }
    }
}
namespace Suite.Client.Av.Presentation.Views.Usb {

    [Foundation.Sdk.Presentation.Composition.DataTemplateAttribute(typeof(Suite.Client.Av.Presentation.ViewModels.Usb.IUsbAddToWhitelistViewModel))]
    public class UsbAddToWhitelistView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        private bool _contentLoaded;
        public UsbAddToWhitelistView() {
            this.InitializeComponent();
        }
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Suite.Client.Av.Presentation.Views;component/usb/view/usbaddtowhitelistview" +
                    ".xaml", System.UriKind.Relative);
            #line 1 "..\..\..\Usb\View\UsbAddToWhitelistView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            #line default
            #line hidden
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }

    [Foundation.Sdk.Presentation.Composition.DataTemplateAttribute(typeof(Suite.Client.Av.Presentation.ViewModels.Usb.IUsbFeaturesViewModel))]
    public class UsbFeaturesView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        private bool _contentLoaded;
        public UsbFeaturesView() {
            this.InitializeComponent();
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Suite.Client.Av.Presentation.Views;component/usb/view/usbfeaturesview.xaml" +
                    "", System.UriKind.Relative);
            #line 1 "..\..\..\Usb\View\UsbFeaturesView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            #line default
            #line hidden
        }
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }

    [Foundation.Sdk.Presentation.Composition.DataTemplateAttribute(typeof(Suite.Client.Av.Presentation.ViewModels.Usb.IUsbWhitelistViewModel))]
    public class UsbWhitelistView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        private bool _contentLoaded;
        public UsbWhitelistView() {
            this.InitializeComponent();
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Suite.Client.Av.Presentation.Views;component/usb/view/usbwhitelistview.xa" +
                    "ml", System.UriKind.Relative);
            #line 1 "..\..\..\Usb\View\UsbWhitelistView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            #line default
            #line hidden
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}
namespace Suite.Client.Av.Presentation.Views.Themes {
    internal sealed class AvResources : Foundation.Sdk.Presentation.Resources.PresentationModuleResource {
        private static System.Uri[] GetThemeUris() {
            return new System.Uri[] {
                    BuildUri("/Suite.Client.Av.Presentation.Views;component/Resources/Themes/Dark.xaml"),
                    BuildUri("/Suite.Client.Av.Presentation.Views;component/Resources/Themes/Light.xaml"),
                    BuildUri("/Suite.Client.Av.Presentation.Views;component/Resources/Themes/LightGray.xaml")};
        }
    }
}
namespace Suite.Client.Av.Presentation.Views.Tabs {
    [Foundation.Sdk.Presentation.Composition.DataTemplateAttribute(typeof(Suite.Client.Av.Presentation.ViewModels.Tabs.IFullScanViewModel))]
    public partial class FullScanView {
        public FullScanView() {
            this.InitializeComponent();
        }
    }
    [Foundation.Sdk.Presentation.Composition.DataTemplateAttribute(typeof(Suite.Client.Av.Presentation.ViewModels.Tabs.IQuickScanViewModel))]
    public partial class QuickScanView {
        public QuickScanView() {
            this.InitializeComponent();
        }
    }
    [Foundation.Sdk.Presentation.Composition.DataTemplateAttribute(typeof(Suite.Client.Av.Presentation.ViewModels.Tabs.IScanHistoryViewModel))]
    public class ScanHistoryView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        private bool _contentLoaded;
        public ScanHistoryView() {
            this.InitializeComponent();
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Suite.Client.Av.Presentation.Views;component/tabs/view/scanhistoryview.xa" +
                    "ml", System.UriKind.Relative);
            #line 1 "..\..\..\Tabs\View\ScanHistoryView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            #line default
            #line hidden
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
    [Foundation.Sdk.Presentation.Composition.DataTemplateAttribute(typeof(Suite.Client.Av.Presentation.ViewModels.Tabs.IScanReportViewModel))]
    public class ScanReportView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public ScanReportView() {
            this.InitializeComponent();
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Suite.Client.Av.Presentation.Views;component/tabs/view/scanreportview.xam" +
                    "l", System.UriKind.Relative);
            
            #line 1 "..\..\..\Tabs\View\ScanReportView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
    [Foundation.Sdk.Presentation.Composition.DataTemplateAttribute(typeof(Suite.Client.Av.Presentation.ViewModels.Tabs.IScheduleScanViewModel))]
    public class ScheduleScanView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #line 5 "..\..\..\Tabs\View\ScheduleScanView.xaml"
        internal System.Windows.Controls.RadioButton Daily;
        
        #line default
        #line hidden
        
        #line 6 "..\..\..\Tabs\View\ScheduleScanView.xaml"
        internal Xceed.Wpf.Toolkit.TimePicker ScanTime;
        
        #line default
        #line hidden
        
        #line 8 "..\..\..\Tabs\View\ScheduleScanView.xaml"
        internal System.Windows.Controls.RadioButton Weekly;
        
        #line default
        #line hidden
        
        #line 9 "..\..\..\Tabs\View\ScheduleScanView.xaml"
        internal Xceed.Wpf.Toolkit.TimePicker WeeklyScanTime;
        
        #line default
        #line hidden
        
        #line 11 "..\..\..\Tabs\View\ScheduleScanView.xaml"
        internal System.Windows.Controls.RadioButton Hourly;
        
        #line default
        #line hidden
        
        #line 12 "..\..\..\Tabs\View\ScheduleScanView.xaml"
        internal System.Windows.Controls.TextBox Hours;
        
        #line default
        #line hidden
        
        #line 15 "..\..\..\Tabs\View\ScheduleScanView.xaml"
        internal System.Windows.Controls.RadioButton Minutes;
        
        #line default
        #line hidden
        
        #line 18 "..\..\..\Tabs\View\ScheduleScanView.xaml"
        internal System.Windows.Controls.RadioButton Logonly;
        
        #line default
        #line hidden
        
        #line 21 "..\..\..\Tabs\View\ScheduleScanView.xaml"
        internal System.Windows.Controls.RadioButton Clean;
        
        #line default
        #line hidden
        
        #line 24 "..\..\..\Tabs\View\ScheduleScanView.xaml"
        internal System.Windows.Controls.RadioButton DoNothing;
        
        #line default
        #line hidden
        
        #line 27 "..\..\..\Tabs\View\ScheduleScanView.xaml"
        internal System.Windows.Controls.RadioButton LogOff;
        
        #line default
        #line hidden
        
        #line 30 "..\..\..\Tabs\View\ScheduleScanView.xaml"
        internal System.Windows.Controls.RadioButton Shutdown;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        public ScheduleScanView() {
            this.InitializeComponent();
        }
        
        private static System.Globalization.CultureInfo GetInstallLanguageCulture() {
            string language = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control\Nls\Language", "InstallLanguage", null) as string;
            int lcid;
            if (language != null && int.TryParse(language, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out lcid)) {
                return System.Globalization.CultureInfo.GetCultureInfo(lcid);
            }
            return System.Globalization.CultureInfo.GetCultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name);
        }
        
        private void Hours_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
            int isNumber;
            e.Handled = (int.TryParse(e.Text, out isNumber) == false);
        }
        
        private void MinutesText_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
            int isNumber;
            e.Handled = (int.TryParse(e.Text, out isNumber) == false);
        }
        
        private void WeeklyScanTime_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            this.WeeklyScanTime.Format = Xceed.Wpf.Toolkit.DateTimeFormat.Custom;
            this.WeeklyScanTime.FormatString = "t";
            System.Globalization.CultureInfo culture = GetInstallLanguageCulture();
            this.WeeklyScanTime.CultureInfo = culture;
        }
        
        private void ScanTime_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            this.ScanTime.Format = Xceed.Wpf.Toolkit.DateTimeFormat.Custom;
            this.ScanTime.FormatString = "t";
            System.Globalization.CultureInfo culture = GetInstallLanguageCulture();
            this.ScanTime.CultureInfo = culture;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Suite.Client.Av.Presentation.Views;component/tabs/view/schedulescanview.x" +
                    "aml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Tabs\View\ScheduleScanView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.Daily = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 2:
            this.ScanTime = ((Xceed.Wpf.Toolkit.TimePicker)(target));
            
            #line 6 "..\..\..\Tabs\View\ScheduleScanView.xaml"
            this.ScanTime.Loaded += new System.Windows.RoutedEventHandler(this.ScanTime_Loaded);
            
            #line default
            #line hidden
            return;
            case 3:
            this.Weekly = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 4:
            this.WeeklyScanTime = ((Xceed.Wpf.Toolkit.TimePicker)(target));
            
            #line 9 "..\..\..\Tabs\View\ScheduleScanView.xaml"
            this.WeeklyScanTime.Loaded += new System.Windows.RoutedEventHandler(this.WeeklyScanTime_Loaded);
            
            #line default
            #line hidden
            return;
            case 5:
            this.Hourly = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 6:
            this.Hours = ((System.Windows.Controls.TextBox)(target));
            
            #line 12 "..\..\..\Tabs\View\ScheduleScanView.xaml"
            this.Hours.PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.Hours_PreviewTextInput);
            
            #line default
            #line hidden
            return;
            case 7:
            this.Minutes = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 8:
            
            #line 16 "..\..\..\Tabs\View\ScheduleScanView.xaml"
            ((System.Windows.Controls.TextBox)(target)).PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.MinutesText_PreviewTextInput);
            
            #line default
            #line hidden
            return;
            case 9:
            this.Logonly = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 10:
            this.Clean = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 11:
            this.DoNothing = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 12:
            this.LogOff = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 13:
            this.Shutdown = ((System.Windows.Controls.RadioButton)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
namespace Suite.Client.Av.Presentation.Views.Tabs {
    
    
    public class TotalCleanerActiveView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public TotalCleanerActiveView() {
            this.InitializeComponent();
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Suite.Client.Av.Presentation.Views;component/tabs/view/totalcleaneractiv" +
                    "eview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Tabs\View\TotalCleanerActiveView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
    
    public class TotalCleanerInactiveView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public TotalCleanerInactiveView() {
            this.InitializeComponent();
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Suite.Client.Av.Presentation.Views;component/tabs/view/totalcleanerinac" +
                    "tiveview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Tabs\View\TotalCleanerInactiveView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
    
    public class TotalCleanerInstallView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public TotalCleanerInstallView() {
            this.InitializeComponent();
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Suite.Client.Av.Presentation.Views;component/tabs/view/totalcleanerins" +
                    "tallview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Tabs\View\TotalCleanerInstallView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}
