/*
 * Combines every plugin guard into one answer: an update is allowed only when each plugin allows
 * it, and with no plugins it is allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition.Extensibility;
using Foundation.Update.Runner;

namespace Suite.Service.Updates
{
  internal class UpdateRunnerGuard : IUpdateRunnerGuard
  {
    private readonly IPluginCatalog<IUpdateRunnerGuard> _updateRunnerGuards;

    public UpdateRunnerGuard(IPluginCatalog<IUpdateRunnerGuard> updateRunnerGuards) => _updateRunnerGuards = Check.NotNull(updateRunnerGuards, nameof(updateRunnerGuards));

    public Boolean GetUpdateAllowed(out String reason)
    {
      // Select is lazy, so All and Where each query the plugins again; All stops at the first
      // refusal.
      IEnumerable<(bool updateAllowed, string reason)> source = _updateRunnerGuards.Plugins.Select(selector: x =>
      {
        String reason1;
        return (updateAllowed: x.GetUpdateAllowed(reason: out reason1), reason: reason1);
      });
      if (source.All(predicate: x => x.updateAllowed))
      {
        reason = String.Empty;
        return true;
      }
      // For example, if one plugin refuses with "x", another allows, and a third refuses with "y",
      // the reason becomes "x, y".
      reason = string.Join(separator: ", ", values: source.Where(predicate: x => !x.updateAllowed).Select(selector: x => x.reason));
      return false;
    }
  }
}
