/*
 * Sets up logging against a diagnostics registry container when one can be opened, and otherwise
 * falls back to default logging. InitLogging builds a watch pool and a container factory, then
 * asks TryOpen for a container whose key is a fixed prefix followed by the product's primary
 * canonical name. TryOpen turns the factory's ArgumentOutOfRangeException into a plain failure, so
 * every failure to open leads to the parameterless fallback.
 */
using Foundation.Common.Data.Persistence;
using Foundation.Common.Data.Persistence.Registry;
using Foundation.Common.Diagnostics;
using Foundation.Sdk.Diagnostics;

namespace Suite.Common.Diagnostics
{
    public static class SuiteLogging
    {
        public static void InitLogging()
        {
            using (var diagnosticsPool = new RegistryWatchPool())
            {
                using (var containerFactory = new RegistryDataContainerFactory(new RegistryKeyFactory(), diagnosticsPool))
                {
                    if (TryOpen(containerFactory, Ksqb2U3tl4wwhm2Ww77.RuTEsWvJPcMy6jLO3I4("</Q1V;AG>b@QYT<OD94\\ZM;^0><^:LK>f>-K\\Wbh1jZW|f9kP") + new SuiteStaticProductInfo().PrimaryCanonicalName, out var diagnosticContainer))
                        using (diagnosticContainer)
                        {
                            Logging.InitLogging(diagnosticContainer, "*/Session", DiagnosticSessionService.DiagnosticSessionServiceName);
                            Logging.InitLogging(diagnosticContainer, "*/1/SupportAssistantTriggeredDiagnostics", TriggeredDiagnosticSessionService.Name);
                            // Returning here means the fallback below runs only when no container
                            // was opened.
                            return;
                        }

                    Logging.InitLogging();
                }
            }
        }

        /// <summary>
        /// A key whose hive the factory does not know (the key's text is left as the decryptor
        /// gives it) counts as not opened.
        /// </summary>
        private static bool TryOpen(RegistryDataContainerFactory containerFactory, string key, out IRegistryDataContainer? container)
        {
            try
            {
                return containerFactory.TryOpen(key, true, out container);
            }
            catch (ArgumentOutOfRangeException)
            {
                // An out parameter must be assigned on every return path, including this catch.
                container = null;
                return false;
            }
        }
    }
}
