/*
 * Checks, through WinTrust.VerifyEmbeddedSignature, that the bootstrapper file the bundle was
 * started from has a valid embedded signature, and logs the outcome. A null or empty path, a
 * missing file, or any result other than Success returns false.
 */
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper.Interop;
using Foundation.Installer.Bootstrapper.Services;
using Foundation.Installer.Common.Logging;

namespace Foundation.Installer.Bootstrapper.Presentation.Services
{
    internal sealed class BundleIntegrityChecker
    {
        private readonly IBundleProperties _bundleProperties;
        private readonly ILogger _logger;

#region ctor

        public BundleIntegrityChecker(IBundleProperties bundleProperties, ILogger logger)
        {
            Check.NotNull(bundleProperties, nameof(bundleProperties));
            Check.NotNull(logger, nameof(logger));

            _bundleProperties = bundleProperties;
            _logger = logger;
        }

#endregion // ctor

        public bool VerifyBootstrapperIntegrity()
        {
            // A missing OriginalSource is logged and reported as a failed check, not thrown.
            var fileName = _bundleProperties.OriginalSource;
            if (string.IsNullOrEmpty(fileName))
            {
                _logger.Log("VerifyBootstrapperIntegrity - Empty FileName");
                return false;
            }
            if (!System.IO.File.Exists(fileName))
            {
                _logger.Log("VerifyBootstrapperIntegrity - File " + fileName + " does not exist");
                return false;
            }

            WinVerifyTrustResult result;
            WinTrust.VerifyEmbeddedSignature(fileName, out result);

            _logger.Log($"VerifyBootstrapperIntegrity - FileName: {fileName}, Result: {result}");

            // Only Success passes; every other WinVerifyTrustResult counts as a failure.
            return result == WinVerifyTrustResult.Success;
        }
    }
}
