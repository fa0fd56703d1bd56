using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Threading;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Sdk.Composition.Modularity;
using Suite.Common;

namespace Suite.Service.Modularity
{
  /// <summary>
  /// Класс компонента, который посылает сообщение о загрузке всех плагинов.
  /// </summary>
  internal sealed class NotifyAllPluginsLoaded : INotifyAllPluginsLoaded, IInitializable, IDisposable
  {
    private readonly INotifyModuleLoad PlugInNotifyModuleLoad;
    private readonly IPluginCatalog<IModulePlugin> PlugInCatalog;
    /// <summary>
    /// These are the modules the notifier has reported as loaded. They are compared with
    /// ModulesToLoad as sets, so order and repeated reports do not matter.
    /// </summary>
    private readonly HashSet<IApplicationModuleInfo> LoadedModules;
    /// <summary>
    /// These are the modules whose plug-ins are currently in the catalog. The set is filled from the
    /// catalog at initialization and then kept in step through the catalog's change notifications.
    /// </summary>
    private readonly HashSet<IApplicationModuleInfo> ModulesToLoad;
    private EventHandler allPluginsLoaded;
    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="notifyModuleLoad">Сервис, оповещающий о загрузке/выгрузке модуля.</param>
    /// <param name="pluginCatalog">Пул плагинов.</param>
    public NotifyAllPluginsLoaded(INotifyModuleLoad notifyModuleLoad, IPluginCatalog<IModulePlugin> pluginCatalog)
    {
      PlugInNotifyModuleLoad = notifyModuleLoad;
      PlugInCatalog = pluginCatalog;
      LoadedModules = new HashSet<IApplicationModuleInfo>();
      ModulesToLoad = new HashSet<IApplicationModuleInfo>();
    }
    /// <summary>
    /// Возникает после того как будут загружены все плагины.
    /// </summary>
    public event EventHandler AllPluginsLoaded
    {
      add
      {
        // Subscribing is lock-free. The new handler is combined onto a snapshot and published only
        // if no other thread changed the field in the meantime. Otherwise the loop retries with
        // the value just read.
        EventHandler eventHandler = allPluginsLoaded;
        EventHandler original;
        do
        {
          original = eventHandler;
          EventHandler combined = (EventHandler)System.Delegate.Combine(original, value);
          // CompareExchange returns the field's value from before the call. When that matches the
          // snapshot, the swap took effect and the loop ends.
          eventHandler = Interlocked.CompareExchange(ref allPluginsLoaded, combined, original);
        }
        while (!ReferenceEquals(eventHandler, original));
      }
      remove
      {
        // This is the same retry loop as in add. Removing a handler that was never subscribed
        // leaves the list unchanged, so one pass ends the loop.
        EventHandler eventHandler = allPluginsLoaded;
        EventHandler original;
        do
        {
          original = eventHandler;
          EventHandler reduced = (EventHandler)System.Delegate.Remove(original, value);
          eventHandler = Interlocked.CompareExchange(ref allPluginsLoaded, reduced, original);
        }
        while (!ReferenceEquals(eventHandler, original));
      }
    }

    /// <summary>
    /// Инициализация объекта.
    /// </summary>
    public void Initialize()
    {
      ((INotifyCollectionChanged)PlugInCatalog.Plugins).CollectionChanged += Plugins_CollectionChanged;
      foreach (IModulePlugin plugin in PlugInCatalog.Plugins)
      {
        ModulesToLoad.Add(plugin.ModuleInfo);
      }
      // Counting starts only with these subscriptions, so loads reported before Initialize are
      // never added to LoadedModules.
      PlugInNotifyModuleLoad.ModuleLoaded += PlugInNotifyModuleLoad_ModuleLoaded;
      PlugInNotifyModuleLoad.ModuleUnloaded += PlugInNotifyModuleLoad_ModuleUnloaded;
    }
    
    /// <summary>
    /// Освобождает ресурсы, занятые объектом.
    /// </summary>
    public void Dispose()
    {
      ((INotifyCollectionChanged)PlugInCatalog.Plugins).CollectionChanged -= Plugins_CollectionChanged;
      PlugInNotifyModuleLoad.ModuleLoaded -= PlugInNotifyModuleLoad_ModuleLoaded;
      PlugInNotifyModuleLoad.ModuleUnloaded -= PlugInNotifyModuleLoad_ModuleUnloaded;
    }

    /// <summary>
    /// Метод обработки изменений в каталоге плагинов.
    /// </summary>
    /// <param name="sender">Отправитель сообщения.</param>
    /// <param name="e">Аргументы события.</param>
    private void Plugins_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Old items are removed before new ones are added. A Replace that keeps the same module info
      // therefore leaves that module in the set.
      if (e.OldItems != null)
      {
        foreach (IModulePlugin plugin in e.OldItems)
        {
          ModulesToLoad.Remove(plugin.ModuleInfo);
        }
      }
      if (e.NewItems != null)
      {
        foreach (IModulePlugin plugin in e.NewItems)
        {
          ModulesToLoad.Add(plugin.ModuleInfo);
        }
      }
    }

    /// <summary>
    /// Метод обработки события загрузки плагина.
    /// </summary>
    /// <param name="sender">Отправитель сообщения.</param>
    /// <param name="e">Аргументы события.</param>
    private void PlugInNotifyModuleLoad_ModuleLoaded(object sender, ValueEventArgs<IApplicationModuleInfo> e)
    {
      // Adding a module that is already present changes nothing. The event is raised on every load
      // that leaves both sets equal, so it can be raised again after an unload and a reload.
      LoadedModules.Add(e.Value);
      // Проверяем, все ли модули были загружены.
      if (LoadedModules.SetEquals(ModulesToLoad))
        allPluginsLoaded?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Метод обработки события выгрузки плагина.
    /// </summary>
    /// <param name="sender">Отправитель сообщения.</param>
    /// <param name="e">Аргументы события.</param>
    private void PlugInNotifyModuleLoad_ModuleUnloaded(object sender, ValueEventArgs<IApplicationModuleInfo> e)
    {
      // An unload only shrinks LoadedModules. ModulesToLoad changes only when the catalog reports
      // a change.
      LoadedModules.Remove(e.Value);
    }
  }
  
  /// <summary>
  /// Компонент сервиса загрузки модулей.
  /// </summary>
  internal sealed class ServiceModularityComponent : ICompositionComponent
  {
    /// <summary>
    /// Регистрирует компонент.
    /// </summary>
    /// <param name="registrar">Компоновщик.</param>
    public void Register(ICompositionRegistrar registrar)
    {
      Check.NotNull(registrar, "registrar");

      // As a singleton, all consumers share one tracker and one subscription list.
      registrar.RegisterSingleton<INotifyAllPluginsLoaded, NotifyAllPluginsLoaded>();
    }
  }
}
