using System.ServiceProcess;
using Foundation.Common.Diagnostics;
using NLog;
using Suite.Common.Diagnostics;
using Suite.Service.ServiceProcess;

namespace Suite.Service
{
    /// <summary>
    /// The service's start: it hands the Windows service to the service host (the service control
    /// manager, or mono-service), which runs it until it is stopped.
    /// </summary>
    internal static class Program
    {
        public static void Main()
        {
            ExceptionPolicy.Setup();
            SuiteLogging.InitLogging();
            try
            {
                ServiceBase.Run(new SuiteWindowsService());
            }
            finally
            {
                LogManager.Shutdown();
                ExceptionPolicy.Teardown();
            }
        }
    }
}
