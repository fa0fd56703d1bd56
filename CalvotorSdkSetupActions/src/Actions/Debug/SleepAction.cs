/*
 * Blocks the calling thread for the duration given in SleepTime. It fails when the property is
 * missing or does not parse as a TimeSpan.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using Calvotor.Sdk.Setup.Actions;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.Debug;

[Export(typeof(ICustomAction))]
[ExportMetadata("Name", "Sleep")]
internal class SleepAction : CustomActionBase
{
    private readonly ILogger _logger;

    public SleepAction(
        ILogger logger,
        IPropertiesResolver propertiesResolver
        ) : base(logger, propertiesResolver)
    {
        _logger = logger;
    }

    protected override ActionResult ExecuteCore()
    {
        if (!TryGetProperty("SleepTime", out string sleepTimeString))
        {
            return ActionResult.Failure;
        }

        TimeSpan sleepTime;
        // The input is TimeSpan text, not a millisecond count: "00:00:05" is five seconds, while a
        // bare "5" parses as five days.
        if(!TimeSpan.TryParse(sleepTimeString, out sleepTime))
        {
            _logger.Log("Failed to parse value {0} to {1}", sleepTimeString, nameof(TimeSpan));
            return ActionResult.Failure;
        }

        _logger.Log("Sleeping for {0} ...", sleepTime);
        // Nothing else in this action runs until the sleep ends, and nothing here can cut it
        // short.
        Thread.Sleep(sleepTime);
        return ActionResult.Success;
    }
}
