using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Common.SecurityCenter;
using Foundation.Installer.Common.Logging;

namespace Foundation.Installer.Common.SystemInfo.SecurityCenter
{
    /// <summary>
    /// Gets an enumerable of a list of known installed Antiviruses using COM and WMI from WSC - Windows Security Center
    /// WMI is used as a fallback for legacy systems
    /// There are known incorrectnesses with how these APIs behave, especially on Client only systems.
    /// Microsoft themselves recommend resolving the ID given by COM into what WMI gives you
    /// </summary>
    [SuppressMessage("Sonar_CSharp", "S2931:Classes with \"IDisposable\" members should implement \"IDisposable\"", Justification = ".cctor in case we need to refactor to store instances")]
    public sealed class AntivirusSoftwareEnumerator : IAntivirusSoftwareEnumerator, IDisposable
    {
        /// <summary>
        /// Each entry pairs two spellings of the same product's remediation path, so a WMI path and
        /// a COM path written in different forms still count as a match.
        /// </summary>
        private static readonly List<(string DisplayPathKeyAsUsed, string RegistryPathKeyUsedByFoundation)> _remediationPathsAliases = new()
        {
            (@"%ProgramFiles%\Windows Defender\MsMpeng.exe", @"windowsdefender://")
        };

        private readonly ILogger _logger;
        private readonly IAntivirusSoftwareEnumerator _comAntivirusSoftwareEnumerator;
        private readonly IAntivirusSoftwareEnumerator _wmiAntivirusSoftwareEnumerator;
        private readonly WscServiceStateProvider _wscServiceStateProvider;

        /// <summary>
        /// Only the COM reader receives the WSC service state provider. This class keeps its own
        /// reference so that Dispose can release it.
        /// </summary>
        public AntivirusSoftwareEnumerator(ILogger logger)
        {
            _logger = Check.NotNull(logger, nameof(logger));
            _comAntivirusSoftwareEnumerator = new ComAntivirusSoftwareEnumerator(logger, _wscServiceStateProvider = new WscServiceStateProvider());
            _wmiAntivirusSoftwareEnumerator = new WmiAntivirusSoftwareEnumerator(logger);
        }

        public void Dispose()
        {
            _wscServiceStateProvider.Dispose();
        }

        /// <summary>
        /// WMI results are read in full before any COM product is yielded, so a WMI failure is
        /// known before matching starts. Products come only from COM; WMI only supplies replacement
        /// IDs.
        /// </summary>
        public async IAsyncEnumerable<AntivirusProduct> Enumerate()
        {
            AntivirusProduct[] wmiResult;
            try
            {
                //By case making a list, we're also ensuring any problems with the WMI are resolved early enough for us to easily fallback upon a failure
                wmiResult = await _wmiAntivirusSoftwareEnumerator
                                  .Enumerate()
                                  .ToArrayAsync()
                                  .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                //If the WMI reading experiences issues, since the COM reader shouldn't (being our primary data source)
                //We're explicitly catching anything here to also withstand any other forms of exceptions based on the underlying technologies.
                wmiResult = [];
                // On any WMI failure the list is empty, so every COM product is yielded with its
                // own COM ID.
                _logger.Log("Failed to enumerate installed antivirus products using WMI:{0}{1}",
                            Environment.NewLine, ex);
            }

            await foreach (AntivirusProduct antivirusProduct in _comAntivirusSoftwareEnumerator
                                                                .Enumerate()
                                                                .ConfigureAwait(false))
            {
                // A COM product with a null or empty remediation path keeps its COM ID. Otherwise
                // the first WMI product whose path matches supplies the ID, and all other fields
                // stay as COM reported them.
                yield return antivirusProduct.RemediationPath is { Length: > 0 } &&
                             wmiResult.FirstOrDefault(product => CheckRemediationPathsEqual(product.RemediationPath, antivirusProduct.RemediationPath)) is { } wmiResultProduct 
                                 ? antivirusProduct with
                                 {
                                     //If possible, we use here the other source of antivirus product IDs, as Microsoft recommends
                                     //It also tends to be more stable than COM.
                                     Id = wmiResultProduct.Id
                                 } 
                                 : antivirusProduct;
            }
        }


        private static bool CheckRemediationPathsEqual(string path1, string path2)
        {
            return _remediationPathsAliases
                   .SelectMany(p => (string.Equals(path2, p.DisplayPathKeyAsUsed, StringComparison.OrdinalIgnoreCase) ||
                                      string.Equals(path2, p.RegistryPathKeyUsedByFoundation, StringComparison.OrdinalIgnoreCase))
                                         ? new[] { p.DisplayPathKeyAsUsed, p.RegistryPathKeyUsedByFoundation }
                                         : Array.Empty<string>())
                   .Append(path2)
                   .Distinct()
                   .Any(p => string.Equals(path1, p, StringComparison.OrdinalIgnoreCase));
        }
    }
}
