/*
 * Names of MSI properties that custom actions read; each string value must match a property
 * defined by the installer package, and the C# identifier does not always equal that value.
 */
namespace Foundation.Installer.Common
{
    /// <summary>
    ///     Defines MSI properties names. This must be match defines in MSI configuration file.
    /// </summary>
    public static class Vars
    {
        public const string VAR_SEND_EVENTS = "VAR_SEND_EVENTS";

        /// <summary>
        /// The identifier carries a VAR_ prefix, but the property it names does not.
        /// </summary>
        public const string VAR_EVENTS_PATH = "EVENTS_PATH";

        public const string VAR_SENDCRASHREPORTREQUEST_PATH = "SENDCRASHREPORTREQUEST_PATH";

        public const string DRIVER_PATH = "DRIVER_PATH";

        public const string PROCESS_NAME = "PROCESS_NAME";

        public const string PROCESS_ARGUMENTS = "PROCESS_ARGUMENTS";

        public const string TIMEOUT_SECONDS = "TIMEOUT_SECONDS";

        /// <summary>
        /// SERVICE_FULL_NAME reads the property named SERVICE_NAME; SERVICE_NAME_PREFIX is a
        /// separate property.
        /// </summary>
        public const string SERVICE_FULL_NAME = "SERVICE_NAME";

        public const string SERVICE_LABEL = "SERVICE_LABEL";

        public const string SERVICE_NAME_PREFIX = "SERVICE_NAME_PREFIX";

        public const string ACTION_SLEEP_ARG = "ACTION_SLEEP_ARG";

        public const string SERVICE_VERSION = "SERVICE_VERSION";

        public const string APP_NAME = "APP_NAME";

        public const string CLIENT_EXE = "CLIENT_EXE";

        public const string WATCHDOG_EXE = "WATCHDOG_EXE";

        public const string WATCHDOG_SERVICE = "WATCHDOG_SERVICE";
    }
}
