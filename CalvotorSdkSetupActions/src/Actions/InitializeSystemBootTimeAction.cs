/*
 * Reads the time the machine last booted from WMI and stores it as text in the SystemBootTime
 * property. It fails when the query returns nothing.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Management;
using Calvotor.Sdk.Setup.Actions;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "InitializeSystemBootTime")]
internal class InitializeSystemBootTimeAction : CustomActionBase
{
    private readonly IPropertiesResolver _propertiesResolver;

    public InitializeSystemBootTimeAction(
        ILogger logger,
        IPropertiesResolver propertiesResolver) : base(logger, propertiesResolver)
    {
        _propertiesResolver = propertiesResolver;
    }
    protected override ActionResult ExecuteCore()
    {
        var scope = new ManagementScope(@"root\cimv2");
        var query = new ObjectQuery("SELECT LastBootUpTime FROM Win32_OperatingSystem");
        using (var searcher = new ManagementObjectSearcher(scope, query))
        {
            // Only the first object the query returns is used, because the method returns inside
            // the loop. An empty result falls through to Failure.
            foreach (ManagementBaseObject os in searcher.Get())
            {
                // The WMI value is a CIM datetime string. The converter turns it into a DateTime,
                // which is then written as "yyyy-MM-dd HH:mm:ss" with the invariant culture, so
                // the stored text has the same shape whatever the machine's locale.
                DateTime lastBootUpTime = ManagementDateTimeConverter.ToDateTime(os["LastBootUpTime"].ToString());
                string formattedDate = lastBootUpTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                Logger.Log("System boot time: {0}", formattedDate);
                _propertiesResolver["SystemBootTime"] = formattedDate;

                return ActionResult.Success;
            }
        }
        return ActionResult.Failure;
    }
}
