namespace Foundation.Common.Diagnostics
{
    /// <summary>
    /// The way an exception reached <see cref="ExceptionManager"/>.
    /// </summary>
    public enum ExceptionPath
    {
        /// <summary>Reported by code that caught it, through <see cref="ExceptionPolicy"/>.</summary>
        Reported,

        /// <summary>Left unhandled on a WPF dispatcher.</summary>
        Dispatcher,

        /// <summary>A faulted task whose exception nobody observed.</summary>
        UnobservedTask,

        /// <summary>Left unhandled in the app domain; the process is going down.</summary>
        Unhandled,

        /// <summary>The same path as <see cref="Unhandled"/>, under the name one version uses.</summary>
        AppDomainExceptionProcessSource = Unhandled
    }
}
