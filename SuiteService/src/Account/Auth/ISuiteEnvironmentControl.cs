using Foundation.Auth;
using Suite.Common;

namespace Suite.Service.Account.Auth
{
    /// <summary>
    /// Provides access to current environment.
    /// </summary>
    internal interface ISuiteEnvironmentControl
    {
        /// <summary>
        /// Gets or sets current environment.
        /// </summary>
        SuiteEnvironment Environment { get; set; }

    }
}
