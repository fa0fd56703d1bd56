namespace Suite.Client.Localization.Properties.Aura {

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Suite.Client.Localization.Properties.Aura.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string About_ApplicationVersion_Label {
            get {
                return ResourceManager.GetString("About_ApplicationVersion_Label", resourceCulture);
            }
        }

        public static string About_AvEngine_Label {
            get {
                return ResourceManager.GetString("About_AvEngine_Label", resourceCulture);
            }
        }

        public static string About_Diagnostics_Button_Label {
            get {
                return ResourceManager.GetString("About_Diagnostics_Button_Label", resourceCulture);
            }
        }

        public static string About_Diagnostics_Description_Label {
            get {
                return ResourceManager.GetString("About_Diagnostics_Description_Label", resourceCulture);
            }
        }

        public static string About_Diagnostics_Report_Label {
            get {
                return ResourceManager.GetString("About_Diagnostics_Report_Label", resourceCulture);
            }
        }

        public static string About_Privacy_Link {
            get {
                return ResourceManager.GetString("About_Privacy_Link", resourceCulture);
            }
        }

        public static string About_Privacy_Tooltip {
            get {
                return ResourceManager.GetString("About_Privacy_Tooltip", resourceCulture);
            }
        }

        public static string About_Title {
            get {
                return ResourceManager.GetString("About_Title", resourceCulture);
            }
        }

        public static string About_Tos_Link {
            get {
                return ResourceManager.GetString("About_Tos_Link", resourceCulture);
            }
        }

        public static string About_Tos_Tooltip {
            get {
                return ResourceManager.GetString("About_Tos_Tooltip", resourceCulture);
            }
        }

        public static string About_VirusSignatures_Label {
            get {
                return ResourceManager.GetString("About_VirusSignatures_Label", resourceCulture);
            }
        }

        public static string Clear_History_Text {
            get {
                return ResourceManager.GetString("Clear_History_Text", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Button_Resume {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Button_Resume", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Subtitle_Enabling {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Subtitle_Enabling", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Subtitle_IsOn {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Subtitle_IsOn", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Subtitle_NotAvailable {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Subtitle_NotAvailable", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Subtitle_Off {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Subtitle_Off", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Subtitle_Snoozed {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Subtitle_Snoozed", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Subtitle_Snoozed_PartLabel {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Subtitle_Snoozed_PartLabel", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Subtitle_Starting {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Subtitle_Starting", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Subtitle_Stopping {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Subtitle_Stopping", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Subtitle_UpdateInProgress {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Subtitle_UpdateInProgress", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Title {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Title", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Toggle_Label_Off {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Toggle_Label_Off", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Toggle_Label_On {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Toggle_Label_On", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_WarningBanner_Recommended {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_WarningBanner_Recommended", resourceCulture);
            }
        }

        public static string Dashboard_History_Button {
            get {
                return ResourceManager.GetString("Dashboard_History_Button", resourceCulture);
            }
        }

        public static string Dashboard_Live_Update_Button {
            get {
                return ResourceManager.GetString("Dashboard_Live_Update_Button", resourceCulture);
            }
        }

        public static string Dashboard_Live_Update_Updating_Label {
            get {
                return ResourceManager.GetString("Dashboard_Live_Update_Updating_Label", resourceCulture);
            }
        }

        public static string Dashboard_Live_Update_UpToDate_Label {
            get {
                return ResourceManager.GetString("Dashboard_Live_Update_UpToDate_Label", resourceCulture);
            }
        }

        public static string Dashboard_Number_Devices_Part1 {
            get {
                return ResourceManager.GetString("Dashboard_Number_Devices_Part1", resourceCulture);
            }
        }

        public static string Dashboard_Number_Devices_Part2 {
            get {
                return ResourceManager.GetString("Dashboard_Number_Devices_Part2", resourceCulture);
            }
        }

        public static string Dashboard_Report_Button {
            get {
                return ResourceManager.GetString("Dashboard_Report_Button", resourceCulture);
            }
        }

        public static string Dashboard_Scan_Button {
            get {
                return ResourceManager.GetString("Dashboard_Scan_Button", resourceCulture);
            }
        }

        public static string Dashboard_Scan_Button_UpdateToolTip {
            get {
                return ResourceManager.GetString("Dashboard_Scan_Button_UpdateToolTip", resourceCulture);
            }
        }

        public static string Dashboard_Subscription_Text_Part1 {
            get {
                return ResourceManager.GetString("Dashboard_Subscription_Text_Part1", resourceCulture);
            }
        }

        public static string Dashboard_Subscription_Text_Part2 {
            get {
                return ResourceManager.GetString("Dashboard_Subscription_Text_Part2", resourceCulture);
            }
        }

        public static string Dashboard_Title {
            get {
                return ResourceManager.GetString("Dashboard_Title", resourceCulture);
            }
        }

        public static string Dashboard_UltraVPN_Button {
            get {
                return ResourceManager.GetString("Dashboard_UltraVPN_Button", resourceCulture);
            }
        }

        public static string Dashboard_UltraVPN_Subtitle {
            get {
                return ResourceManager.GetString("Dashboard_UltraVPN_Subtitle", resourceCulture);
            }
        }

        public static string Dashboard_UltraVPN_Title {
            get {
                return ResourceManager.GetString("Dashboard_UltraVPN_Title", resourceCulture);
            }
        }

        public static string Dashboard_Unprotected_Title {
            get {
                return ResourceManager.GetString("Dashboard_Unprotected_Title", resourceCulture);
            }
        }

        public static string DeepLinkSignedDialog_Confirm {
            get {
                return ResourceManager.GetString("DeepLinkSignedDialog_Confirm", resourceCulture);
            }
        }

        public static string DeepLinkSignedDialog_SubTitle {
            get {
                return ResourceManager.GetString("DeepLinkSignedDialog_SubTitle", resourceCulture);
            }
        }

        public static string DeepLinkSignedDialog_Title {
            get {
                return ResourceManager.GetString("DeepLinkSignedDialog_Title", resourceCulture);
            }
        }

        public static string DeepLinkSignOutDialog_Cancel {
            get {
                return ResourceManager.GetString("DeepLinkSignOutDialog_Cancel", resourceCulture);
            }
        }

        public static string DeepLinkSignOutDialog_Confirm {
            get {
                return ResourceManager.GetString("DeepLinkSignOutDialog_Confirm", resourceCulture);
            }
        }

        public static string DeepLinkSignOutDialog_Title {
            get {
                return ResourceManager.GetString("DeepLinkSignOutDialog_Title", resourceCulture);
            }
        }

        public static string DeepLinkSigOutDialog_SubTitle {
            get {
                return ResourceManager.GetString("DeepLinkSigOutDialog_SubTitle", resourceCulture);
            }
        }

        public static string DeepLinkWebExtension_SubTitle {
            get {
                return ResourceManager.GetString("DeepLinkWebExtension_SubTitle", resourceCulture);
            }
        }

        public static string DeepLinkWebExtension_Title {
            get {
                return ResourceManager.GetString("DeepLinkWebExtension_Title", resourceCulture);
            }
        }

        public static string EmailConfirmed_Button {
            get {
                return ResourceManager.GetString("EmailConfirmed_Button", resourceCulture);
            }
        }

        public static string EmailConfirmed_Notification {
            get {
                return ResourceManager.GetString("EmailConfirmed_Notification", resourceCulture);
            }
        }

        public static string EmailConfirmed_Subtitle {
            get {
                return ResourceManager.GetString("EmailConfirmed_Subtitle", resourceCulture);
            }
        }

        public static string EmailConfirmed_Title {
            get {
                return ResourceManager.GetString("EmailConfirmed_Title", resourceCulture);
            }
        }

        public static string Exclude_Add_Button {
            get {
                return ResourceManager.GetString("Exclude_Add_Button", resourceCulture);
            }
        }

        public static string Exclude_Add_Button_Tooltip {
            get {
                return ResourceManager.GetString("Exclude_Add_Button_Tooltip", resourceCulture);
            }
        }

        public static string Exclude_More_Button_Tooltip {
            get {
                return ResourceManager.GetString("Exclude_More_Button_Tooltip", resourceCulture);
            }
        }

        public static string Exclude_Paragraph {
            get {
                return ResourceManager.GetString("Exclude_Paragraph", resourceCulture);
            }
        }

        public static string Exclude_Remove_Button {
            get {
                return ResourceManager.GetString("Exclude_Remove_Button", resourceCulture);
            }
        }

        public static string Exclude_Remove_Button_Tooltip {
            get {
                return ResourceManager.GetString("Exclude_Remove_Button_Tooltip", resourceCulture);
            }
        }

        public static string Exclude_Remove_Dropdown {
            get {
                return ResourceManager.GetString("Exclude_Remove_Dropdown", resourceCulture);
            }
        }

        public static string Exclude_Remove_Dropdown_Tooltip {
            get {
                return ResourceManager.GetString("Exclude_Remove_Dropdown_Tooltip", resourceCulture);
            }
        }

        public static string Exclude_Remove_Paragrapg {
            get {
                return ResourceManager.GetString("Exclude_Remove_Paragrapg", resourceCulture);
            }
        }

        public static string Exclude_Title {
            get {
                return ResourceManager.GetString("Exclude_Title", resourceCulture);
            }
        }

        public static string Expiration_Banner_Button {
            get {
                return ResourceManager.GetString("Expiration_Banner_Button", resourceCulture);
            }
        }

        public static string Expiration_Banner_Days {
            get {
                return ResourceManager.GetString("Expiration_Banner_Days", resourceCulture);
            }
        }

        public static string Expiration_Banner_Expired {
            get {
                return ResourceManager.GetString("Expiration_Banner_Expired", resourceCulture);
            }
        }

        public static string Expiration_Banner_Expired_Button {
            get {
                return ResourceManager.GetString("Expiration_Banner_Expired_Button", resourceCulture);
            }
        }

        public static string Expiration_Banner_Expired_Title {
            get {
                return ResourceManager.GetString("Expiration_Banner_Expired_Title", resourceCulture);
            }
        }

        public static string Expiration_Banner_Hours {
            get {
                return ResourceManager.GetString("Expiration_Banner_Hours", resourceCulture);
            }
        }

        public static string Expiration_Banner_Mins {
            get {
                return ResourceManager.GetString("Expiration_Banner_Mins", resourceCulture);
            }
        }

        public static string Expiration_Banner_Sec {
            get {
                return ResourceManager.GetString("Expiration_Banner_Sec", resourceCulture);
            }
        }

        public static string Expiration_Banner_Title {
            get {
                return ResourceManager.GetString("Expiration_Banner_Title", resourceCulture);
            }
        }

        public static string ExpirationInfoDialog_Button {
            get {
                return ResourceManager.GetString("ExpirationInfoDialog_Button", resourceCulture);
            }
        }

        public static string ExpirationInfoDialog_Message {
            get {
                return ResourceManager.GetString("ExpirationInfoDialog_Message", resourceCulture);
            }
        }

        public static string ExpirationInfoDialog_Title {
            get {
                return ResourceManager.GetString("ExpirationInfoDialog_Title", resourceCulture);
            }
        }

        public static string ExpirationView_ButtonText {
            get {
                return ResourceManager.GetString("ExpirationView_ButtonText", resourceCulture);
            }
        }

        public static string ExpirationView_InfoText {
            get {
                return ResourceManager.GetString("ExpirationView_InfoText", resourceCulture);
            }
        }

        public static string ExpirationView_Line1 {
            get {
                return ResourceManager.GetString("ExpirationView_Line1", resourceCulture);
            }
        }

        public static string ExpirationView_Line2 {
            get {
                return ResourceManager.GetString("ExpirationView_Line2", resourceCulture);
            }
        }

        public static string ExpirationView_Line3 {
            get {
                return ResourceManager.GetString("ExpirationView_Line3", resourceCulture);
            }
        }

        public static string ExpirationView_Line4 {
            get {
                return ResourceManager.GetString("ExpirationView_Line4", resourceCulture);
            }
        }

        public static string ExpirationView_Line5 {
            get {
                return ResourceManager.GetString("ExpirationView_Line5", resourceCulture);
            }
        }

        public static string ExpirationView_Title {
            get {
                return ResourceManager.GetString("ExpirationView_Title", resourceCulture);
            }
        }

        public static string ForgotPassword_Paragraph {
            get {
                return ResourceManager.GetString("ForgotPassword_Paragraph", resourceCulture);
            }
        }

        public static string ForgotPassword_SendLink {
            get {
                return ResourceManager.GetString("ForgotPassword_SendLink", resourceCulture);
            }
        }

        public static string ForgotPassword_Title {
            get {
                return ResourceManager.GetString("ForgotPassword_Title", resourceCulture);
            }
        }

        public static string LoadingViewText {
            get {
                return ResourceManager.GetString("LoadingViewText", resourceCulture);
            }
        }

        public static string Login_Email_Placeholder {
            get {
                return ResourceManager.GetString("Login_Email_Placeholder", resourceCulture);
            }
        }

        public static string Login_EmailFieldValidation_Empty {
            get {
                return ResourceManager.GetString("Login_EmailFieldValidation_Empty", resourceCulture);
            }
        }

        public static string Login_EmailFieldValidation_InvalidFormat {
            get {
                return ResourceManager.GetString("Login_EmailFieldValidation_InvalidFormat", resourceCulture);
            }
        }

        public static string Login_ForgotPassword_Link {
            get {
                return ResourceManager.GetString("Login_ForgotPassword_Link", resourceCulture);
            }
        }

        public static string Login_ForgotPassword_Tooltip {
            get {
                return ResourceManager.GetString("Login_ForgotPassword_Tooltip", resourceCulture);
            }
        }

        public static string Login_Password_Placeholder {
            get {
                return ResourceManager.GetString("Login_Password_Placeholder", resourceCulture);
            }
        }

        public static string Login_PasswordFieldValidation_Empty {
            get {
                return ResourceManager.GetString("Login_PasswordFieldValidation_Empty", resourceCulture);
            }
        }

        public static string Login_SignIn_Button {
            get {
                return ResourceManager.GetString("Login_SignIn_Button", resourceCulture);
            }
        }

        public static string Login_SignIn_Subtitle {
            get {
                return ResourceManager.GetString("Login_SignIn_Subtitle", resourceCulture);
            }
        }

        public static string Login_SignUp_Link {
            get {
                return ResourceManager.GetString("Login_SignUp_Link", resourceCulture);
            }
        }

        public static string Login_SignUp_Paragraph {
            get {
                return ResourceManager.GetString("Login_SignUp_Paragraph", resourceCulture);
            }
        }

        public static string Login_SignUp_Tooltip {
            get {
                return ResourceManager.GetString("Login_SignUp_Tooltip", resourceCulture);
            }
        }

        public static string Login_Title {
            get {
                return ResourceManager.GetString("Login_Title", resourceCulture);
            }
        }

        public static string Menu_About_Link {
            get {
                return ResourceManager.GetString("Menu_About_Link", resourceCulture);
            }
        }

        public static string Menu_About_Tooltip {
            get {
                return ResourceManager.GetString("Menu_About_Tooltip", resourceCulture);
            }
        }

        public static string Menu_ContactSupport_Link {
            get {
                return ResourceManager.GetString("Menu_ContactSupport_Link", resourceCulture);
            }
        }

        public static string Menu_ContactSupport_Tooltip {
            get {
                return ResourceManager.GetString("Menu_ContactSupport_Tooltip", resourceCulture);
            }
        }

        public static string Menu_HelpCenter_Link {
            get {
                return ResourceManager.GetString("Menu_HelpCenter_Link", resourceCulture);
            }
        }

        public static string Menu_HelpCenter_Tooltip {
            get {
                return ResourceManager.GetString("Menu_HelpCenter_Tooltip", resourceCulture);
            }
        }

        public static string OnboardingPage1_Description {
            get {
                return ResourceManager.GetString("OnboardingPage1_Description", resourceCulture);
            }
        }

        public static string OnboardingPage1_Title {
            get {
                return ResourceManager.GetString("OnboardingPage1_Title", resourceCulture);
            }
        }

        public static string OnboardingPage2_Description {
            get {
                return ResourceManager.GetString("OnboardingPage2_Description", resourceCulture);
            }
        }

        public static string OnboardingPage2_Title {
            get {
                return ResourceManager.GetString("OnboardingPage2_Title", resourceCulture);
            }
        }

        public static string OnboardingPage3_Description {
            get {
                return ResourceManager.GetString("OnboardingPage3_Description", resourceCulture);
            }
        }

        public static string OnboardingPage3_Title {
            get {
                return ResourceManager.GetString("OnboardingPage3_Title", resourceCulture);
            }
        }

        public static string OnboardingPage4_Description {
            get {
                return ResourceManager.GetString("OnboardingPage4_Description", resourceCulture);
            }
        }

        public static string OnboardingPage4_Title {
            get {
                return ResourceManager.GetString("OnboardingPage4_Title", resourceCulture);
            }
        }

        public static string Onboardong_NextSlide {
            get {
                return ResourceManager.GetString("Onboardong_NextSlide", resourceCulture);
            }
        }

        public static string Onboardong_PreviousSlide {
            get {
                return ResourceManager.GetString("Onboardong_PreviousSlide", resourceCulture);
            }
        }

        public static string Paywall_AV_Text {
            get {
                return ResourceManager.GetString("Paywall_AV_Text", resourceCulture);
            }
        }

        public static string Paywall_AV_Tooltip {
            get {
                return ResourceManager.GetString("Paywall_AV_Tooltip", resourceCulture);
            }
        }

        public static string Paywall_Button_Text {
            get {
                return ResourceManager.GetString("Paywall_Button_Text", resourceCulture);
            }
        }

        public static string Paywall_DarkWeb_Text {
            get {
                return ResourceManager.GetString("Paywall_DarkWeb_Text", resourceCulture);
            }
        }

        public static string Paywall_DarkWeb_Tooltip {
            get {
                return ResourceManager.GetString("Paywall_DarkWeb_Tooltip", resourceCulture);
            }
        }

        public static string Paywall_Devices_Text {
            get {
                return ResourceManager.GetString("Paywall_Devices_Text", resourceCulture);
            }
        }

        public static string Paywall_Footer_Part1 {
            get {
                return ResourceManager.GetString("Paywall_Footer_Part1", resourceCulture);
            }
        }

        public static string Paywall_Footer_Part2 {
            get {
                return ResourceManager.GetString("Paywall_Footer_Part2", resourceCulture);
            }
        }

        public static string Paywall_Footer_Part3 {
            get {
                return ResourceManager.GetString("Paywall_Footer_Part3", resourceCulture);
            }
        }

        public static string Paywall_Footer_Part4 {
            get {
                return ResourceManager.GetString("Paywall_Footer_Part4", resourceCulture);
            }
        }

        public static string Paywall_Id_Text {
            get {
                return ResourceManager.GetString("Paywall_Id_Text", resourceCulture);
            }
        }

        public static string Paywall_KL_Subtitle {
            get {
                return ResourceManager.GetString("Paywall_KL_Subtitle", resourceCulture);
            }
        }

        public static string Paywall_KL_Title {
            get {
                return ResourceManager.GetString("Paywall_KL_Title", resourceCulture);
            }
        }

        public static string Paywall_PassManager_Text {
            get {
                return ResourceManager.GetString("Paywall_PassManager_Text", resourceCulture);
            }
        }

        public static string Paywall_Price_Text {
            get {
                return ResourceManager.GetString("Paywall_Price_Text", resourceCulture);
            }
        }

        public static string Paywall_Regular_Title {
            get {
                return ResourceManager.GetString("Paywall_Regular_Title", resourceCulture);
            }
        }

        public static string Paywall_VPN_Text {
            get {
                return ResourceManager.GetString("Paywall_VPN_Text", resourceCulture);
            }
        }

        public static string Privacy_Activate {
            get {
                return ResourceManager.GetString("Privacy_Activate", resourceCulture);
            }
        }

        public static string Privacy_IncludedWithPremium {
            get {
                return ResourceManager.GetString("Privacy_IncludedWithPremium", resourceCulture);
            }
        }

        public static string Privacy_Policy_Close {
            get {
                return ResourceManager.GetString("Privacy_Policy_Close", resourceCulture);
            }
        }

        public static string Privacy_Policy_Confirm {
            get {
                return ResourceManager.GetString("Privacy_Policy_Confirm", resourceCulture);
            }
        }

        public static string Privacy_Policy_Content1 {
            get {
                return ResourceManager.GetString("Privacy_Policy_Content1", resourceCulture);
            }
        }

        public static string Privacy_Policy_Content2 {
            get {
                return ResourceManager.GetString("Privacy_Policy_Content2", resourceCulture);
            }
        }

        public static string Privacy_Policy_Header {
            get {
                return ResourceManager.GetString("Privacy_Policy_Header", resourceCulture);
            }
        }

        public static string Privacy_Policy_Link {
            get {
                return ResourceManager.GetString("Privacy_Policy_Link", resourceCulture);
            }
        }

        public static string Privacy_PrivateAccess {
            get {
                return ResourceManager.GetString("Privacy_PrivateAccess", resourceCulture);
            }
        }

        public static string Privacy_ProtectPrivacy {
            get {
                return ResourceManager.GetString("Privacy_ProtectPrivacy", resourceCulture);
            }
        }

        public static string Privacy_ReliableConnection {
            get {
                return ResourceManager.GetString("Privacy_ReliableConnection", resourceCulture);
            }
        }

        public static string Privacy_StreamFavShows {
            get {
                return ResourceManager.GetString("Privacy_StreamFavShows", resourceCulture);
            }
        }

        public static string Privacy_UltraVPN {
            get {
                return ResourceManager.GetString("Privacy_UltraVPN", resourceCulture);
            }
        }

        public static string ProfileView_Account {
            get {
                return ResourceManager.GetString("ProfileView_Account", resourceCulture);
            }
        }

        public static string ProfileView_DeleteAccount_Button_Line1 {
            get {
                return ResourceManager.GetString("ProfileView_DeleteAccount_Button_Line1", resourceCulture);
            }
        }

        public static string ProfileView_DeleteAccount_Button_Line2 {
            get {
                return ResourceManager.GetString("ProfileView_DeleteAccount_Button_Line2", resourceCulture);
            }
        }

        public static string ProfileView_DeleteAccount_Confirm {
            get {
                return ResourceManager.GetString("ProfileView_DeleteAccount_Confirm", resourceCulture);
            }
        }

        public static string ProfileView_DeleteAccount_Dismiss {
            get {
                return ResourceManager.GetString("ProfileView_DeleteAccount_Dismiss", resourceCulture);
            }
        }

        public static string ProfileView_DeleteAccount_Error_Button {
            get {
                return ResourceManager.GetString("ProfileView_DeleteAccount_Error_Button", resourceCulture);
            }
        }

        public static string ProfileView_DeleteAccount_Error_Message {
            get {
                return ResourceManager.GetString("ProfileView_DeleteAccount_Error_Message", resourceCulture);
            }
        }

        public static string ProfileView_DeleteAccount_Error_Title {
            get {
                return ResourceManager.GetString("ProfileView_DeleteAccount_Error_Title", resourceCulture);
            }
        }

        public static string ProfileView_DeleteAccount_Success_Button {
            get {
                return ResourceManager.GetString("ProfileView_DeleteAccount_Success_Button", resourceCulture);
            }
        }

        public static string ProfileView_DeleteAccount_Success_Message {
            get {
                return ResourceManager.GetString("ProfileView_DeleteAccount_Success_Message", resourceCulture);
            }
        }

        public static string ProfileView_DeleteAccount_Success_Title {
            get {
                return ResourceManager.GetString("ProfileView_DeleteAccount_Success_Title", resourceCulture);
            }
        }

        public static string ProfileView_DeleteAccount_Title {
            get {
                return ResourceManager.GetString("ProfileView_DeleteAccount_Title", resourceCulture);
            }
        }

        public static string ProfileView_DeleteAccount_Tooltip {
            get {
                return ResourceManager.GetString("ProfileView_DeleteAccount_Tooltip", resourceCulture);
            }
        }

        public static string ProfileView_Devices {
            get {
                return ResourceManager.GetString("ProfileView_Devices", resourceCulture);
            }
        }

        public static string ProfileView_Email {
            get {
                return ResourceManager.GetString("ProfileView_Email", resourceCulture);
            }
        }

        public static string ProfileView_Manage {
            get {
                return ResourceManager.GetString("ProfileView_Manage", resourceCulture);
            }
        }

        public static string ProfileView_Plan {
            get {
                return ResourceManager.GetString("ProfileView_Plan", resourceCulture);
            }
        }

        public static string ProfileView_Renews_on {
            get {
                return ResourceManager.GetString("ProfileView_Renews_on", resourceCulture);
            }
        }

        public static string ProfileView_Sign_out {
            get {
                return ResourceManager.GetString("ProfileView_Sign_out", resourceCulture);
            }
        }

        public static string ProfileView_SignOut_Confirm {
            get {
                return ResourceManager.GetString("ProfileView_SignOut_Confirm", resourceCulture);
            }
        }

        public static string ProfileView_SignOut_Dismiss {
            get {
                return ResourceManager.GetString("ProfileView_SignOut_Dismiss", resourceCulture);
            }
        }

        public static string ProfileView_SignOut_Message {
            get {
                return ResourceManager.GetString("ProfileView_SignOut_Message", resourceCulture);
            }
        }

        public static string ProfileView_SignOut_Title {
            get {
                return ResourceManager.GetString("ProfileView_SignOut_Title", resourceCulture);
            }
        }

        public static string ProfileView_Title {
            get {
                return ResourceManager.GetString("ProfileView_Title", resourceCulture);
            }
        }

        public static string Quarantine_Title {
            get {
                return ResourceManager.GetString("Quarantine_Title", resourceCulture);
            }
        }

        public static string ReserLink_Paragraph_Part1 {
            get {
                return ResourceManager.GetString("ReserLink_Paragraph_Part1", resourceCulture);
            }
        }

        public static string ResetLink_Footer {
            get {
                return ResourceManager.GetString("ResetLink_Footer", resourceCulture);
            }
        }

        public static string ResetLink_Link {
            get {
                return ResourceManager.GetString("ResetLink_Link", resourceCulture);
            }
        }

        public static string ResetLink_Paragraph_Part2 {
            get {
                return ResourceManager.GetString("ResetLink_Paragraph_Part2", resourceCulture);
            }
        }

        public static string ResetLink_Title {
            get {
                return ResourceManager.GetString("ResetLink_Title", resourceCulture);
            }
        }

        public static string ResetLink_Tooltip {
            get {
                return ResourceManager.GetString("ResetLink_Tooltip", resourceCulture);
            }
        }

        public static string ScanHistory_Title {
            get {
                return ResourceManager.GetString("ScanHistory_Title", resourceCulture);
            }
        }

        public static string Scanner_Date_Text {
            get {
                return ResourceManager.GetString("Scanner_Date_Text", resourceCulture);
            }
        }

        public static string Scanner_Type_Text {
            get {
                return ResourceManager.GetString("Scanner_Type_Text", resourceCulture);
            }
        }

        public static string ScanReport_AllDeleted_Notification {
            get {
                return ResourceManager.GetString("ScanReport_AllDeleted_Notification", resourceCulture);
            }
        }

        public static string ScanReport_AllIgnored_Notification {
            get {
                return ResourceManager.GetString("ScanReport_AllIgnored_Notification", resourceCulture);
            }
        }

        public static string ScanReport_DeleteAll_Button {
            get {
                return ResourceManager.GetString("ScanReport_DeleteAll_Button", resourceCulture);
            }
        }

        public static string ScanReport_DeleteAll_Tooltip {
            get {
                return ResourceManager.GetString("ScanReport_DeleteAll_Tooltip", resourceCulture);
            }
        }

        public static string ScanReport_NoThreats {
            get {
                return ResourceManager.GetString("ScanReport_NoThreats", resourceCulture);
            }
        }

        public static string ScanReport_Title {
            get {
                return ResourceManager.GetString("ScanReport_Title", resourceCulture);
            }
        }

        public static string Security_Common_Locations_Scan {
            get {
                return ResourceManager.GetString("Security_Common_Locations_Scan", resourceCulture);
            }
        }

        public static string Security_Comprehensive_System_Scan {
            get {
                return ResourceManager.GetString("Security_Comprehensive_System_Scan", resourceCulture);
            }
        }

        public static string Security_CriticalScan_Checkbox_Label {
            get {
                return ResourceManager.GetString("Security_CriticalScan_Checkbox_Label", resourceCulture);
            }
        }

        public static string Security_DeepScan_Checkbox_Label {
            get {
                return ResourceManager.GetString("Security_DeepScan_Checkbox_Label", resourceCulture);
            }
        }

        public static string Security_DetailedReport_Button_Label {
            get {
                return ResourceManager.GetString("Security_DetailedReport_Button_Label", resourceCulture);
            }
        }

        public static string Security_Engine_DisabledTooltip {
            get {
                return ResourceManager.GetString("Security_Engine_DisabledTooltip", resourceCulture);
            }
        }

        public static string Security_FullScan_Subtitle {
            get {
                return ResourceManager.GetString("Security_FullScan_Subtitle", resourceCulture);
            }
        }

        public static string Security_FullScan_Title {
            get {
                return ResourceManager.GetString("Security_FullScan_Title", resourceCulture);
            }
        }

        public static string Security_QuickScan_Subtitle {
            get {
                return ResourceManager.GetString("Security_QuickScan_Subtitle", resourceCulture);
            }
        }

        public static string Security_QuickScan_Title {
            get {
                return ResourceManager.GetString("Security_QuickScan_Title", resourceCulture);
            }
        }

        public static string Security_ReportComponent_FilesScanned_Label {
            get {
                return ResourceManager.GetString("Security_ReportComponent_FilesScanned_Label", resourceCulture);
            }
        }

        public static string Security_ReportComponent_NoScanRun_Label {
            get {
                return ResourceManager.GetString("Security_ReportComponent_NoScanRun_Label", resourceCulture);
            }
        }

        public static string Security_ReportComponent_ObjectsProcessed_Label {
            get {
                return ResourceManager.GetString("Security_ReportComponent_ObjectsProcessed_Label", resourceCulture);
            }
        }

        public static string Security_ReportComponent_ScanCompletedOn_Label {
            get {
                return ResourceManager.GetString("Security_ReportComponent_ScanCompletedOn_Label", resourceCulture);
            }
        }

        public static string Security_Scanning_Active_Title {
            get {
                return ResourceManager.GetString("Security_Scanning_Active_Title", resourceCulture);
            }
        }

        public static string Security_Scanning_Pause_Button_Label {
            get {
                return ResourceManager.GetString("Security_Scanning_Pause_Button_Label", resourceCulture);
            }
        }

        public static string Security_Scanning_Paused_Title {
            get {
                return ResourceManager.GetString("Security_Scanning_Paused_Title", resourceCulture);
            }
        }

        public static string Security_Scanning_Resume_Button_Label {
            get {
                return ResourceManager.GetString("Security_Scanning_Resume_Button_Label", resourceCulture);
            }
        }

        public static string Security_Scanning_ScanType_CustomScan {
            get {
                return ResourceManager.GetString("Security_Scanning_ScanType_CustomScan", resourceCulture);
            }
        }

        public static string Security_Scanning_ScanType_FullScan {
            get {
                return ResourceManager.GetString("Security_Scanning_ScanType_FullScan", resourceCulture);
            }
        }

        public static string Security_Scanning_ScanType_QuickScan {
            get {
                return ResourceManager.GetString("Security_Scanning_ScanType_QuickScan", resourceCulture);
            }
        }

        public static string Security_Scanning_Status_ElapsedTime_Label {
            get {
                return ResourceManager.GetString("Security_Scanning_Status_ElapsedTime_Label", resourceCulture);
            }
        }

        public static string Security_Scanning_Status_FilesScanned_Label {
            get {
                return ResourceManager.GetString("Security_Scanning_Status_FilesScanned_Label", resourceCulture);
            }
        }

        public static string Security_Scanning_Status_ScanStartTime_Label {
            get {
                return ResourceManager.GetString("Security_Scanning_Status_ScanStartTime_Label", resourceCulture);
            }
        }

        public static string Security_Scanning_Status_ThreatsFound_Label {
            get {
                return ResourceManager.GetString("Security_Scanning_Status_ThreatsFound_Label", resourceCulture);
            }
        }

        public static string Security_Scanning_Stop_Button_Label {
            get {
                return ResourceManager.GetString("Security_Scanning_Stop_Button_Label", resourceCulture);
            }
        }

        public static string Security_Scheduler_Title {
            get {
                return ResourceManager.GetString("Security_Scheduler_Title", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_AfterScan_Label {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_AfterScan_Label", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_AfterScan_Subtitle {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_AfterScan_Subtitle", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_CleanAutomatically {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_CleanAutomatically", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_CleanAutomatically_Tooltip {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_CleanAutomatically_Tooltip", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_Daily {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_Daily", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_DoNothing {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_DoNothing", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_DoNothing_Tooltip {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_DoNothing_Tooltip", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_Frequency {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_Frequency", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_Friday {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_Friday", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_Hourly {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_Hourly", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_LockScreen {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_LockScreen", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_LockScreen_Tooltip {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_LockScreen_Tooltip", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_LogOff_Tooltip {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_LogOff_Tooltip", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_LogOffWindows {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_LogOffWindows", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_Minutes {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_Minutes", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_Monday {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_Monday", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_NextScan {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_NextScan", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_QuarantineOnly {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_QuarantineOnly", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_QuarantineTooltip {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_QuarantineTooltip", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_RemoveSchedule {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_RemoveSchedule", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_Saturday {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_Saturday", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_SaveSchedule {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_SaveSchedule", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_ScanTime {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_ScanTime", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_ScanType {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_ScanType", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_ScheduleSaved {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_ScheduleSaved", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_SelectDrives {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_SelectDrives", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_Shutdown_Tooltip {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_Shutdown_Tooltip", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_ShutDownPC {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_ShutDownPC", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_Sunday {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_Sunday", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_ThreatsFound_Subtitle {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_ThreatsFound_Subtitle", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_Thursday {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_Thursday", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_Tuesday {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_Tuesday", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_Wednesday {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_Wednesday", resourceCulture);
            }
        }

        public static string Security_ScheduleScan_Weekly {
            get {
                return ResourceManager.GetString("Security_ScheduleScan_Weekly", resourceCulture);
            }
        }

        public static string Security_ScheduleScanSummary_Subtitle {
            get {
                return ResourceManager.GetString("Security_ScheduleScanSummary_Subtitle", resourceCulture);
            }
        }

        public static string Security_ShutdownAfterScan_Checkbox_Label {
            get {
                return ResourceManager.GetString("Security_ShutdownAfterScan_Checkbox_Label", resourceCulture);
            }
        }

        public static string Security_StartScan_Button_Label {
            get {
                return ResourceManager.GetString("Security_StartScan_Button_Label", resourceCulture);
            }
        }

        public static string Security_StopScan_Button_Label {
            get {
                return ResourceManager.GetString("Security_StopScan_Button_Label", resourceCulture);
            }
        }

        public static string Security_Update_DisabledTooltip {
            get {
                return ResourceManager.GetString("Security_Update_DisabledTooltip", resourceCulture);
            }
        }

        public static string Security_UsbManager_AddBtn {
            get {
                return ResourceManager.GetString("Security_UsbManager_AddBtn", resourceCulture);
            }
        }

        public static string Security_UsbManager_Auto_Radiobtn {
            get {
                return ResourceManager.GetString("Security_UsbManager_Auto_Radiobtn", resourceCulture);
            }
        }

        public static string Security_UsbManager_Autoruninf_Checkbox {
            get {
                return ResourceManager.GetString("Security_UsbManager_Autoruninf_Checkbox", resourceCulture);
            }
        }

        public static string Security_UsbManager_DeleteBtn {
            get {
                return ResourceManager.GetString("Security_UsbManager_DeleteBtn", resourceCulture);
            }
        }

        public static string Security_UsbManager_Execute_Checkbox {
            get {
                return ResourceManager.GetString("Security_UsbManager_Execute_Checkbox", resourceCulture);
            }
        }

        public static string Security_UsbManager_ListviewSelect_Header {
            get {
                return ResourceManager.GetString("Security_UsbManager_ListviewSelect_Header", resourceCulture);
            }
        }

        public static string Security_UsbManager_ListviewUsbName_Header {
            get {
                return ResourceManager.GetString("Security_UsbManager_ListviewUsbName_Header", resourceCulture);
            }
        }

        public static string Security_UsbManager_ListviewUsbSerial_Header {
            get {
                return ResourceManager.GetString("Security_UsbManager_ListviewUsbSerial_Header", resourceCulture);
            }
        }

        public static string Security_UsbManager_Manual_Radiobtn {
            get {
                return ResourceManager.GetString("Security_UsbManager_Manual_Radiobtn", resourceCulture);
            }
        }

        public static string Security_UsbManager_Read_Checkbox {
            get {
                return ResourceManager.GetString("Security_UsbManager_Read_Checkbox", resourceCulture);
            }
        }

        public static string Security_UsbManager_SaveBtn {
            get {
                return ResourceManager.GetString("Security_UsbManager_SaveBtn", resourceCulture);
            }
        }

        public static string Security_UsbManager_Scanremovable_Checkbox {
            get {
                return ResourceManager.GetString("Security_UsbManager_Scanremovable_Checkbox", resourceCulture);
            }
        }

        public static string Security_UsbManager_Subtitle {
            get {
                return ResourceManager.GetString("Security_UsbManager_Subtitle", resourceCulture);
            }
        }

        public static string Security_UsbManager_Title {
            get {
                return ResourceManager.GetString("Security_UsbManager_Title", resourceCulture);
            }
        }

        public static string Security_UsbManager_Totalblock_Checkbox {
            get {
                return ResourceManager.GetString("Security_UsbManager_Totalblock_Checkbox", resourceCulture);
            }
        }

        public static string Security_UsbManager_USBWhitelist_Checkbox {
            get {
                return ResourceManager.GetString("Security_UsbManager_USBWhitelist_Checkbox", resourceCulture);
            }
        }

        public static string Security_UsbManager_Write_Checkbox {
            get {
                return ResourceManager.GetString("Security_UsbManager_Write_Checkbox", resourceCulture);
            }
        }

        public static string Security_UsbManagerC_Addbtn {
            get {
                return ResourceManager.GetString("Security_UsbManagerC_Addbtn", resourceCulture);
            }
        }

        public static string Security_UsbManagerC_Cancelbtn {
            get {
                return ResourceManager.GetString("Security_UsbManagerC_Cancelbtn", resourceCulture);
            }
        }

        public static string Security_UsbManagerC_Header_Drive {
            get {
                return ResourceManager.GetString("Security_UsbManagerC_Header_Drive", resourceCulture);
            }
        }

        public static string Security_UsbManagerC_Header_select {
            get {
                return ResourceManager.GetString("Security_UsbManagerC_Header_select", resourceCulture);
            }
        }

        public static string Security_UsbManagerC_Header_Serial {
            get {
                return ResourceManager.GetString("Security_UsbManagerC_Header_Serial", resourceCulture);
            }
        }

        public static string Security_UsbManagerC_Title {
            get {
                return ResourceManager.GetString("Security_UsbManagerC_Title", resourceCulture);
            }
        }

        public static string Security_UsbManagerC_UsbName_Textbox {
            get {
                return ResourceManager.GetString("Security_UsbManagerC_UsbName_Textbox", resourceCulture);
            }
        }

        public static string Select_All_Text {
            get {
                return ResourceManager.GetString("Select_All_Text", resourceCulture);
            }
        }

        public static string Select_Text {
            get {
                return ResourceManager.GetString("Select_Text", resourceCulture);
            }
        }

        public static string SettingsView_Diagnostic_Subtitle {
            get {
                return ResourceManager.GetString("SettingsView_Diagnostic_Subtitle", resourceCulture);
            }
        }

        public static string SettingsView_StartMinimized_Subtitle {
            get {
                return ResourceManager.GetString("SettingsView_StartMinimized_Subtitle", resourceCulture);
            }
        }

        public static string SettingsView_StartOnLaunch_Subtitle {
            get {
                return ResourceManager.GetString("SettingsView_StartOnLaunch_Subtitle", resourceCulture);
            }
        }

        public static string Spyware_Name_Text {
            get {
                return ResourceManager.GetString("Spyware_Name_Text", resourceCulture);
            }
        }

        public static string Spyware_Path_Text {
            get {
                return ResourceManager.GetString("Spyware_Path_Text", resourceCulture);
            }
        }

        public static string SubscriptionNotPremiumView_Caption {
            get {
                return ResourceManager.GetString("SubscriptionNotPremiumView_Caption", resourceCulture);
            }
        }

        public static string Terms_Of_Service_Link {
            get {
                return ResourceManager.GetString("Terms_Of_Service_Link", resourceCulture);
            }
        }

        public static string Toast_FailedToAddUSBDevice {
            get {
                return ResourceManager.GetString("Toast_FailedToAddUSBDevice", resourceCulture);
            }
        }

        public static string Toast_FailedToDisableAutoUSBScan {
            get {
                return ResourceManager.GetString("Toast_FailedToDisableAutoUSBScan", resourceCulture);
            }
        }

        public static string Toast_FailedToDisableUSBWhitelist {
            get {
                return ResourceManager.GetString("Toast_FailedToDisableUSBWhitelist", resourceCulture);
            }
        }

        public static string Toast_FailedToEnableAutoUSBScan {
            get {
                return ResourceManager.GetString("Toast_FailedToEnableAutoUSBScan", resourceCulture);
            }
        }

        public static string Toast_FailedToEnableUSBWhitelist {
            get {
                return ResourceManager.GetString("Toast_FailedToEnableUSBWhitelist", resourceCulture);
            }
        }

        public static string Toast_FailedToLoadUSBDevices {
            get {
                return ResourceManager.GetString("Toast_FailedToLoadUSBDevices", resourceCulture);
            }
        }

        public static string Toast_FailedToLoadUSBSettings {
            get {
                return ResourceManager.GetString("Toast_FailedToLoadUSBSettings", resourceCulture);
            }
        }

        public static string Toast_FailedToOpenUSBFeatures {
            get {
                return ResourceManager.GetString("Toast_FailedToOpenUSBFeatures", resourceCulture);
            }
        }

        public static string Toast_FailedToOpenUSBWhitelist {
            get {
                return ResourceManager.GetString("Toast_FailedToOpenUSBWhitelist", resourceCulture);
            }
        }

        public static string Toast_FailedToSaveUSBSettings {
            get {
                return ResourceManager.GetString("Toast_FailedToSaveUSBSettings", resourceCulture);
            }
        }

        public static string Toast_NoChangesFailToSaveUSBSettings {
            get {
                return ResourceManager.GetString("Toast_NoChangesFailToSaveUSBSettings", resourceCulture);
            }
        }

        public static string Toast_NoUSBDeviceSelected {
            get {
                return ResourceManager.GetString("Toast_NoUSBDeviceSelected", resourceCulture);
            }
        }

        public static string Toast_SuccessfulSaveUSBSettings {
            get {
                return ResourceManager.GetString("Toast_SuccessfulSaveUSBSettings", resourceCulture);
            }
        }

        public static string Toast_UnableToDeleteUSB {
            get {
                return ResourceManager.GetString("Toast_UnableToDeleteUSB", resourceCulture);
            }
        }

        public static string Toast_USBAddedToWhitelistSuccessfully {
            get {
                return ResourceManager.GetString("Toast_USBAddedToWhitelistSuccessfully", resourceCulture);
            }
        }

        public static string Toast_USBDeletedFromWhitelistSuccessfully {
            get {
                return ResourceManager.GetString("Toast_USBDeletedFromWhitelistSuccessfully", resourceCulture);
            }
        }

        public static string TotalCleaner_Active_Subtitle {
            get {
                return ResourceManager.GetString("TotalCleaner_Active_Subtitle", resourceCulture);
            }
        }

        public static string TotalCleaner_Button_Text {
            get {
                return ResourceManager.GetString("TotalCleaner_Button_Text", resourceCulture);
            }
        }

        public static string TotalCleaner_ErrorMessage {
            get {
                return ResourceManager.GetString("TotalCleaner_ErrorMessage", resourceCulture);
            }
        }

        public static string TotalCleaner_Inactive_Deepclean_Text {
            get {
                return ResourceManager.GetString("TotalCleaner_Inactive_Deepclean_Text", resourceCulture);
            }
        }

        public static string TotalCleaner_Inactive_Features_Line1 {
            get {
                return ResourceManager.GetString("TotalCleaner_Inactive_Features_Line1", resourceCulture);
            }
        }

        public static string TotalCleaner_Inactive_Features_Line2 {
            get {
                return ResourceManager.GetString("TotalCleaner_Inactive_Features_Line2", resourceCulture);
            }
        }

        public static string TotalCleaner_Inactive_Features_Line3 {
            get {
                return ResourceManager.GetString("TotalCleaner_Inactive_Features_Line3", resourceCulture);
            }
        }

        public static string TotalCleaner_Inactive_Features_Line4 {
            get {
                return ResourceManager.GetString("TotalCleaner_Inactive_Features_Line4", resourceCulture);
            }
        }

        public static string TotalCleaner_Inactive_Features_Line5 {
            get {
                return ResourceManager.GetString("TotalCleaner_Inactive_Features_Line5", resourceCulture);
            }
        }

        public static string TotalCleaner_Inactive_Features_Line6 {
            get {
                return ResourceManager.GetString("TotalCleaner_Inactive_Features_Line6", resourceCulture);
            }
        }

        public static string TotalCleaner_Inactive_Features_Line7 {
            get {
                return ResourceManager.GetString("TotalCleaner_Inactive_Features_Line7", resourceCulture);
            }
        }

        public static string TotalCleaner_Inactive_Features_Title {
            get {
                return ResourceManager.GetString("TotalCleaner_Inactive_Features_Title", resourceCulture);
            }
        }

        public static string TotalCleaner_Inactive_Icon_Text {
            get {
                return ResourceManager.GetString("TotalCleaner_Inactive_Icon_Text", resourceCulture);
            }
        }

        public static string TotalCleaner_Inactive_Liveboost_Text {
            get {
                return ResourceManager.GetString("TotalCleaner_Inactive_Liveboost_Text", resourceCulture);
            }
        }

        public static string TotalCleaner_Inactive_Repair_Text {
            get {
                return ResourceManager.GetString("TotalCleaner_Inactive_Repair_Text", resourceCulture);
            }
        }

        public static string TotalCleaner_Inactive_Subtitle {
            get {
                return ResourceManager.GetString("TotalCleaner_Inactive_Subtitle", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Button_Text {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Button_Text", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Footer_Part1 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Footer_Part1", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Footer_Part2 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Footer_Part2", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Num1 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Num1", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Num2 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Num2", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Num3 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Num3", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Num4 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Num4", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Num5 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Num5", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Num6 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Num6", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Num7 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Num7", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Num8 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Num8", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step1 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step1", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step1_Line1_Part1 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step1_Line1_Part1", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step1_Line1_Part2 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step1_Line1_Part2", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step1_Line2_Part1 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step1_Line2_Part1", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step1_Line2_Part2 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step1_Line2_Part2", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step1_Line2_Part3 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step1_Line2_Part3", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step1_Line3 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step1_Line3", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step2 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step2", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step2_Line1 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step2_Line1", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step2_Line2 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step2_Line2", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step2_Line3_Part1 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step2_Line3_Part1", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step2_Line3_Part2 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step2_Line3_Part2", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step3 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step3", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step3_Line1 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step3_Line1", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step3_Line2_Part1 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step3_Line2_Part1", resourceCulture);
            }
        }

        public static string TotalCleaner_Install_Step3_Line2_Part2 {
            get {
                return ResourceManager.GetString("TotalCleaner_Install_Step3_Line2_Part2", resourceCulture);
            }
        }

        public static string TotalCleaner_Open_Button_Text {
            get {
                return ResourceManager.GetString("TotalCleaner_Open_Button_Text", resourceCulture);
            }
        }

        public static string TotalCleaner_Title {
            get {
                return ResourceManager.GetString("TotalCleaner_Title", resourceCulture);
            }
        }

        public static string UCIdentity_Active_SubTitle {
            get {
                return ResourceManager.GetString("UCIdentity_Active_SubTitle", resourceCulture);
            }
        }

        public static string UCIdentity_Button_Active_Text {
            get {
                return ResourceManager.GetString("UCIdentity_Button_Active_Text", resourceCulture);
            }
        }

        public static string UCIdentity_Button_Text {
            get {
                return ResourceManager.GetString("UCIdentity_Button_Text", resourceCulture);
            }
        }

        public static string UCIdentity_Error_Enrollment_Failed {
            get {
                return ResourceManager.GetString("UCIdentity_Error_Enrollment_Failed", resourceCulture);
            }
        }

        public static string UCIdentity_Error_First_Name {
            get {
                return ResourceManager.GetString("UCIdentity_Error_First_Name", resourceCulture);
            }
        }

        public static string UCIdentity_Error_Generic {
            get {
                return ResourceManager.GetString("UCIdentity_Error_Generic", resourceCulture);
            }
        }

        public static string UCIdentity_Error_Last_Name {
            get {
                return ResourceManager.GetString("UCIdentity_Error_Last_Name", resourceCulture);
            }
        }

        public static string UCIdentity_IdentityMonitoring {
            get {
                return ResourceManager.GetString("UCIdentity_IdentityMonitoring", resourceCulture);
            }
        }

        public static string UCIdentity_IdentityProtection {
            get {
                return ResourceManager.GetString("UCIdentity_IdentityProtection", resourceCulture);
            }
        }

        public static string UCIdentity_ProtectPersonalInformation {
            get {
                return ResourceManager.GetString("UCIdentity_ProtectPersonalInformation", resourceCulture);
            }
        }

        public static string UCIdentity_RealTimeFraudAlert {
            get {
                return ResourceManager.GetString("UCIdentity_RealTimeFraudAlert", resourceCulture);
            }
        }

        public static string UCIdentity_SubTitle {
            get {
                return ResourceManager.GetString("UCIdentity_SubTitle", resourceCulture);
            }
        }

        public static string UCIdentityActivate_FN {
            get {
                return ResourceManager.GetString("UCIdentityActivate_FN", resourceCulture);
            }
        }

        public static string UCIdentityActivate_LN {
            get {
                return ResourceManager.GetString("UCIdentityActivate_LN", resourceCulture);
            }
        }

        public static string UCIdentityActivate_SubmittButton {
            get {
                return ResourceManager.GetString("UCIdentityActivate_SubmittButton", resourceCulture);
            }
        }

        public static string UCIdentityActivate_SubTitle {
            get {
                return ResourceManager.GetString("UCIdentityActivate_SubTitle", resourceCulture);
            }
        }

        public static string UCIdentityActivate_Title {
            get {
                return ResourceManager.GetString("UCIdentityActivate_Title", resourceCulture);
            }
        }

        public static string UsbAddToWhitelist_AddButton {
            get {
                return ResourceManager.GetString("UsbAddToWhitelist_AddButton", resourceCulture);
            }
        }

        public static string UsbAddToWhitelist_ColumnHeader_Drive {
            get {
                return ResourceManager.GetString("UsbAddToWhitelist_ColumnHeader_Drive", resourceCulture);
            }
        }

        public static string UsbAddToWhitelist_ColumnHeader_Serial {
            get {
                return ResourceManager.GetString("UsbAddToWhitelist_ColumnHeader_Serial", resourceCulture);
            }
        }

        public static string UsbAddToWhitelist_DevicesAlreadyWhitelisted_Title {
            get {
                return ResourceManager.GetString("UsbAddToWhitelist_DevicesAlreadyWhitelisted_Title", resourceCulture);
            }
        }

        public static string UsbAddToWhitelist_NoDevicesFound_Description {
            get {
                return ResourceManager.GetString("UsbAddToWhitelist_NoDevicesFound_Description", resourceCulture);
            }
        }

        public static string UsbAddToWhitelist_NoDevicesFound_Title {
            get {
                return ResourceManager.GetString("UsbAddToWhitelist_NoDevicesFound_Title", resourceCulture);
            }
        }

        public static string UsbAddToWhitelist_Note {
            get {
                return ResourceManager.GetString("UsbAddToWhitelist_Note", resourceCulture);
            }
        }

        public static string UsbAddToWhitelist_SetUsbName {
            get {
                return ResourceManager.GetString("UsbAddToWhitelist_SetUsbName", resourceCulture);
            }
        }

        public static string UsbAddToWhitelist_Title {
            get {
                return ResourceManager.GetString("UsbAddToWhitelist_Title", resourceCulture);
            }
        }

        public static string UsbFeatures_AccessBlock {
            get {
                return ResourceManager.GetString("UsbFeatures_AccessBlock", resourceCulture);
            }
        }

        public static string UsbFeatures_AccessBlockDescription {
            get {
                return ResourceManager.GetString("UsbFeatures_AccessBlockDescription", resourceCulture);
            }
        }

        public static string UsbFeatures_ApplyButton {
            get {
                return ResourceManager.GetString("UsbFeatures_ApplyButton", resourceCulture);
            }
        }

        public static string UsbFeatures_Description {
            get {
                return ResourceManager.GetString("UsbFeatures_Description", resourceCulture);
            }
        }

        public static string UsbFeatures_ExecuteBlock {
            get {
                return ResourceManager.GetString("UsbFeatures_ExecuteBlock", resourceCulture);
            }
        }

        public static string UsbFeatures_ExecuteBlockDescription {
            get {
                return ResourceManager.GetString("UsbFeatures_ExecuteBlockDescription", resourceCulture);
            }
        }

        public static string UsbFeatures_Title {
            get {
                return ResourceManager.GetString("UsbFeatures_Title", resourceCulture);
            }
        }

        public static string UsbFeatures_TotalBlock {
            get {
                return ResourceManager.GetString("UsbFeatures_TotalBlock", resourceCulture);
            }
        }

        public static string UsbFeatures_TotalBlockDescription {
            get {
                return ResourceManager.GetString("UsbFeatures_TotalBlockDescription", resourceCulture);
            }
        }

        public static string UsbFeatures_WriteBlock {
            get {
                return ResourceManager.GetString("UsbFeatures_WriteBlock", resourceCulture);
            }
        }

        public static string UsbFeatures_WriteBlockDescription {
            get {
                return ResourceManager.GetString("UsbFeatures_WriteBlockDescription", resourceCulture);
            }
        }

        public static string UsbManager_AutoScan_Description {
            get {
                return ResourceManager.GetString("UsbManager_AutoScan_Description", resourceCulture);
            }
        }

        public static string UsbManager_AutoScan_HighlyRecommended {
            get {
                return ResourceManager.GetString("UsbManager_AutoScan_HighlyRecommended", resourceCulture);
            }
        }

        public static string UsbManager_AutoScan_Title {
            get {
                return ResourceManager.GetString("UsbManager_AutoScan_Title", resourceCulture);
            }
        }

        public static string UsbManager_AutoScan_Toggle_Label_Off {
            get {
                return ResourceManager.GetString("UsbManager_AutoScan_Toggle_Label_Off", resourceCulture);
            }
        }

        public static string UsbManager_AutoScan_Toggle_Label_On {
            get {
                return ResourceManager.GetString("UsbManager_AutoScan_Toggle_Label_On", resourceCulture);
            }
        }

        public static string UsbManager_Description {
            get {
                return ResourceManager.GetString("UsbManager_Description", resourceCulture);
            }
        }

        public static string UsbManager_Title {
            get {
                return ResourceManager.GetString("UsbManager_Title", resourceCulture);
            }
        }

        public static string UsbManager_UsbFeatures_Description {
            get {
                return ResourceManager.GetString("UsbManager_UsbFeatures_Description", resourceCulture);
            }
        }

        public static string UsbManager_UsbFeatures_Title {
            get {
                return ResourceManager.GetString("UsbManager_UsbFeatures_Title", resourceCulture);
            }
        }

        public static string UsbManager_UsbWhitelist_Description {
            get {
                return ResourceManager.GetString("UsbManager_UsbWhitelist_Description", resourceCulture);
            }
        }

        public static string UsbManager_UsbWhitelist_Title {
            get {
                return ResourceManager.GetString("UsbManager_UsbWhitelist_Title", resourceCulture);
            }
        }

        public static string UsbManager_ViewUsbFeatures_Button {
            get {
                return ResourceManager.GetString("UsbManager_ViewUsbFeatures_Button", resourceCulture);
            }
        }

        public static string UsbManager_ViewUsbWhitelist_Button {
            get {
                return ResourceManager.GetString("UsbManager_ViewUsbWhitelist_Button", resourceCulture);
            }
        }

        public static string UsbWhitelist_AddNewDevice_Button {
            get {
                return ResourceManager.GetString("UsbWhitelist_AddNewDevice_Button", resourceCulture);
            }
        }

        public static string UsbWhitelist_ColumnHeader_Name {
            get {
                return ResourceManager.GetString("UsbWhitelist_ColumnHeader_Name", resourceCulture);
            }
        }

        public static string UsbWhitelist_ColumnHeader_Serial {
            get {
                return ResourceManager.GetString("UsbWhitelist_ColumnHeader_Serial", resourceCulture);
            }
        }

        public static string UsbWhitelist_Description {
            get {
                return ResourceManager.GetString("UsbWhitelist_Description", resourceCulture);
            }
        }

        public static string UsbWhitelist_EmptyState_Title {
            get {
                return ResourceManager.GetString("UsbWhitelist_EmptyState_Title", resourceCulture);
            }
        }

        public static string UsbWhitelist_OffMessage {
            get {
                return ResourceManager.GetString("UsbWhitelist_OffMessage", resourceCulture);
            }
        }

        public static string UsbWhitelist_OnMessage {
            get {
                return ResourceManager.GetString("UsbWhitelist_OnMessage", resourceCulture);
            }
        }

        public static string UsbWhitelist_RemoveFromWhitelist_Button {
            get {
                return ResourceManager.GetString("UsbWhitelist_RemoveFromWhitelist_Button", resourceCulture);
            }
        }

        public static string UsbWhitelist_Title {
            get {
                return ResourceManager.GetString("UsbWhitelist_Title", resourceCulture);
            }
        }

        public static string VerificationCode_Notification {
            get {
                return ResourceManager.GetString("VerificationCode_Notification", resourceCulture);
            }
        }

        public static string VerificationCode_Notification_CodeError {
            get {
                return ResourceManager.GetString("VerificationCode_Notification_CodeError", resourceCulture);
            }
        }

        public static string VerificationCode_Notification_VerifyError {
            get {
                return ResourceManager.GetString("VerificationCode_Notification_VerifyError", resourceCulture);
            }
        }

        public static string VerificationCode_Paragraph_Part1 {
            get {
                return ResourceManager.GetString("VerificationCode_Paragraph_Part1", resourceCulture);
            }
        }

        public static string VerificationCode_Paragraph_Part2 {
            get {
                return ResourceManager.GetString("VerificationCode_Paragraph_Part2", resourceCulture);
            }
        }

        public static string VerificationCode_ResendNotification {
            get {
                return ResourceManager.GetString("VerificationCode_ResendNotification", resourceCulture);
            }
        }

        public static string VerificationCode_Title {
            get {
                return ResourceManager.GetString("VerificationCode_Title", resourceCulture);
            }
        }

        public static string AuraMessageToast_Error_CannotOpenApp {
            get {
                return ResourceManager.GetString("AuraMessageToast_Error_CannotOpenApp", resourceCulture);
            }
        }

        public static string Av_ViewModels_UsbManager_CtorChecks_CreatingVM {
            get {
                return ResourceManager.GetString("Av_ViewModels_UsbManager_CtorChecks_CreatingVM", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Description_DisabledByTheSystem {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Description_DisabledByTheSystem", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Description_Error {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Description_Error", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Description_NotAvailable {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Description_NotAvailable", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Description_Off {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Description_Off", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Description_On {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Description_On", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Description_TurnsBackIn {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Description_TurnsBackIn", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_Description_TurnsOnIn {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_Description_TurnsOnIn", resourceCulture);
            }
        }

        public static string Dashboard_AutoScanCard_EnableInProgress {
            get {
                return ResourceManager.GetString("Dashboard_AutoScanCard_EnableInProgress", resourceCulture);
            }
        }

        public static string ForgotPasswordViewModel_SendPasswordResetTokenError {
            get {
                return ResourceManager.GetString("ForgotPasswordViewModel_SendPasswordResetTokenError", resourceCulture);
            }
        }

        public static string Mba_UsbDevice {
            get {
                return ResourceManager.GetString("Mba_UsbDevice", resourceCulture);
            }
        }

        public static string ModuleName_UsbManager {
            get {
                return ResourceManager.GetString("ModuleName_UsbManager", resourceCulture);
            }
        }

        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }

        public static string USBWhitelistDefaultTextBoxText {
            get {
                return ResourceManager.GetString("USBWhitelistDefaultTextBoxText", resourceCulture);
            }
        }

        public static string UsbConnectedDevices_ApplyUsbSettings_USBSettingsOperationFailed {
            get {
                return ResourceManager.GetString("UsbConnectedDevices_ApplyUsbSettings_USBSettingsOperationFailed", resourceCulture);
            }
        }

        public static string UsbConnectedDevices_ApplyUsbSettings_USBSettingsUpdated_WithDaemon {
            get {
                return ResourceManager.GetString("UsbConnectedDevices_ApplyUsbSettings_USBSettingsUpdated_WithDaemon", resourceCulture);
            }
        }

        public static string UsbConnectedDevices_UpdateCurrentSettings_UsbSettings {
            get {
                return ResourceManager.GetString("UsbConnectedDevices_UpdateCurrentSettings_UsbSettings", resourceCulture);
            }
        }

        public static string WebExtensionConnection_ToastCouldNotConnect {
            get {
                return ResourceManager.GetString("WebExtensionConnection_ToastCouldNotConnect", resourceCulture);
            }
        }

        public static string WebExtensionConnection_ToastNotConfirmed {
            get {
                return ResourceManager.GetString("WebExtensionConnection_ToastNotConfirmed", resourceCulture);
            }
        }

        public static string WebExtensionConnection_ToastUnknownError {
            get {
                return ResourceManager.GetString("WebExtensionConnection_ToastUnknownError", resourceCulture);
            }
        }

        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }

        public static string Login_Notification_LoginWrongPasswordError {
            get {
                return ResourceManager.GetString("Login_Notification_LoginWrongPasswordError", resourceCulture);
            }
        }

        public static string Login_Notification_LoginReqThrottlingError {
            get {
                return ResourceManager.GetString("Login_Notification_LoginReqThrottlingError", resourceCulture);
            }
        }

        public static string Login_Notification_LoginLockedError {
            get {
                return ResourceManager.GetString("Login_Notification_LoginLockedError", resourceCulture);
            }
        }

        public static string Login_Notification_LoginServerError {
            get {
                return ResourceManager.GetString("Login_Notification_LoginServerError", resourceCulture);
            }
        }

        public static string Login_Notification_LoginDeviceLimitError {
            get {
                return ResourceManager.GetString("Login_Notification_LoginDeviceLimitError", resourceCulture);
            }
        }

        public static string Login_Notification_NoInternetError {
            get {
                return ResourceManager.GetString("Login_Notification_NoInternetError", resourceCulture);
            }
        }

        public static string Login_Notification_LoginUnknownError {
            get {
                return ResourceManager.GetString("Login_Notification_LoginUnknownError", resourceCulture);
            }
        }
    }
}
