using Foundation.Common;

namespace Suite.Common.Av
{
    /// <summary>
    /// Why an antivirus operation (a scan, a pause, a resume) was started.
    /// </summary>
    public static class AntivirusReason
    {
        /// <summary>
        /// Each reason takes its name from its field through nameof, so renaming a field changes
        /// the name the reason carries.
        /// </summary>
        public static readonly Reason UI = new Reason(nameof(UI), Reason.ReasonTrigger.Ui);

        public static readonly Reason SystemMenu = new Reason(nameof(SystemMenu), Reason.ReasonTrigger.User);

        public static readonly Reason Schedule = new Reason(nameof(Schedule), Reason.ReasonTrigger.Automatic);

        public static readonly Reason USB = new Reason(nameof(USB), Reason.ReasonTrigger.Automatic);

        public static readonly Reason OnAccess = new Reason(nameof(OnAccess), Reason.ReasonTrigger.Automatic);

        /// <summary>
        /// Auth and AppStart are system-triggered, unlike the automatic Schedule, USB and OnAccess
        /// reasons.
        /// </summary>
        public static readonly Reason Auth = new Reason(nameof(Auth), Reason.ReasonTrigger.System);

        public static readonly Reason AppStart = new Reason(nameof(AppStart), Reason.ReasonTrigger.System);
    }
}
