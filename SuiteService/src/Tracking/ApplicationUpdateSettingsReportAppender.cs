/*
 * Adds the automatic application update switch to the settings report as one key/value pair.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Suite.Service.Settings;

namespace Suite.Service.Tracking
{
  internal sealed class ApplicationUpdateSettingsReportAppender : ISettingsReportAppender
  {
    private readonly IApplicationUpdateSettings _updateSettings;

    public ApplicationUpdateSettingsReportAppender(IApplicationUpdateSettings updateService) => _updateSettings = Check.NotNull(updateService, "updateService");

    public IEnumerable<KeyValuePair<String, Object>> EnumerateSettings()
    {
      // The value is read from the settings each time the report is enumerated.
      yield return new KeyValuePair<string, object>(key: "UpdateApplication.Enabled", value: _updateSettings.AutoUpdateEnabled);
    }
  }
}
