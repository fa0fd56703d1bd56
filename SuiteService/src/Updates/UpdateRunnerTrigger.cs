/*
 * Merges the UpdateTriggered events of all trigger plugins into one event raised with this object
 * as sender and empty arguments. It watches the plugin collection, hooking added plugins and
 * unhooking removed ones. Dispose only stops watching the collection, and handlers already
 * attached to plugins stay attached.
 */
using System;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition.Extensibility;
using Foundation.Update.Runner;

namespace Suite.Service.Updates
{
  internal sealed class UpdateRunnerTrigger : IUpdateRunnerTrigger, IDisposable
  {
    private readonly IPluginCatalog<IUpdateRunnerTrigger> _updateRunnerTriggers;

    public UpdateRunnerTrigger(IPluginCatalog<IUpdateRunnerTrigger> updateRunnerTriggers)
    {
      _updateRunnerTriggers = Check.NotNull(updateRunnerTriggers, nameof(updateRunnerTriggers));
      // Subscribes to catalog changes so that plugins added later are relayed; plugins already
      // present at this point are hooked here.
      _updateRunnerTriggers.Plugins.CollectionChanged += OnPluginsCollectionChanged;
      foreach (IUpdateRunnerTrigger plugin in _updateRunnerTriggers.Plugins)
        plugin.UpdateTriggered += OnUpdateTriggered;
    }

    public event EventHandler UpdateTriggered;

    public void Dispose() => _updateRunnerTriggers.Plugins.CollectionChanged -= OnPluginsCollectionChanged;

    private void OnUpdateTriggered(object sender, EventArgs e)
    {
      // The handler is copied to a local first, so an unsubscribe between the null check and the
      // call cannot leave a null to invoke.
      EventHandler updateTriggered = UpdateTriggered;
      if (updateTriggered == null)
        return;
      updateTriggered(sender: this, e: EventArgs.Empty);
    }

    private void OnPluginsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // NewItems and OldItems are null for some change kinds, such as a reset, so each is checked
      // separately.
      if (e.NewItems != null)
      {
        foreach (IUpdateRunnerTrigger newItem in e.NewItems.Cast<IUpdateRunnerTrigger>())
          newItem.UpdateTriggered += OnUpdateTriggered;
      }
      if (e.OldItems == null)
        return;
      foreach (IUpdateRunnerTrigger oldItem in e.OldItems.Cast<IUpdateRunnerTrigger>())
        oldItem.UpdateTriggered -= OnUpdateTriggered;
    }
  }
}
