/*
 * Turns region navigation into view tracking. After Initialize, each navigated view model gets one
 * tracker per contract type that has a registered definition. A tracker whose placement is
 * standalone and explicit reports a view event on creation, and that key becomes the region's
 * current key, which other trackers read back through GetCurrent. Each tracker also hooks command
 * execution, property sets and bound property changes, resolves a placement key when an action
 * happens, and unhooks everything when the view model is cleaned up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.Composition;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Internal
{
  /// <summary>
  /// Service that attaches <see cref="ViewModelTracker"/>s to navigated view models and their children and remembers the current view key of each region.
  /// </summary>
  internal sealed class ViewModelReportingService : IContainerScopeService, IDisposable, IRegionCurrentViewTrackingInfo
  {
    private readonly IRegionNavigationNotifications mRegionNavigationNotifications;
    private readonly IViewModelTrackingDefinitionCatalog mTrackingDefinitionCatalog;
    private readonly IViewActionEventTracker mViewActionEventTracker;
    /// <summary>
    /// Holds the last key written per region; a view model with several contracts writes once per
    /// contract, so the last contract wins, and a contract without a definition writes
    /// TrackingKey.None.
    /// </summary>
    private readonly Dictionary<Region, TrackingKey> mCurrentViewKeysByRegion;

    public ViewModelReportingService(
      IRegionNavigationNotifications regionNavigationNotifications,
      IViewModelTrackingDefinitionCatalog trackingDefinitionCatalog,
      IViewActionEventTracker viewActionEventTracker)
    {
      Check.NotNull(regionNavigationNotifications, nameof(regionNavigationNotifications));
      Check.NotNull(trackingDefinitionCatalog, nameof(trackingDefinitionCatalog));
      Check.NotNull(viewActionEventTracker, nameof(viewActionEventTracker));

      mRegionNavigationNotifications = regionNavigationNotifications;
      mTrackingDefinitionCatalog = trackingDefinitionCatalog;
      mViewActionEventTracker = viewActionEventTracker;
      mCurrentViewKeysByRegion = new Dictionary<Region, TrackingKey>();
    }

    public void Initialize()
    {
      // Dispose removes only this subscription; trackers already created are not detached by it.
      mRegionNavigationNotifications.Navigated += OnRegistered;
    }

    public void Dispose()
    {
      mRegionNavigationNotifications.Navigated -= OnRegistered;
    }

    /// <summary>
    /// Region is non-null only for the navigated root, so children never overwrite a region's key.
    /// The first non-null tracker becomes every child's parent; if no contract had a definition,
    /// children still attach but with a null parent.
    /// </summary>
    private void HandleAttach(IViewModel viewModel, Region region, ViewModelTracker parentTracker = null)
    {
      bool hasContract = false;
      ViewModelTracker childParentTracker = null;
      foreach (Type viewModelContract in viewModel.GetType().GetViewModelContracts())
      {
        hasContract = true;
        ViewModelTracker tracker = AttachReporter(viewModel, viewModelContract, parentTracker);
        childParentTracker = childParentTracker ?? tracker;
        // A contract with no definition gives a null tracker and a None key, and that None still
        // replaces the region's earlier key.
        TrackingKey key = tracker?.TrackViewEvent() ?? TrackingKey.None;
        if (region != null)
        {
          mCurrentViewKeysByRegion[region] = key;
        }
      }

      // A view model type with no contracts gets no children listener, so nothing below it is
      // tracked.
      if (hasContract)
      {
        // Children attach recursively, once per view model, with the first tracker as parent, which
        // lets DeriveParentPlacementSource resolve through the chain.
        new ViewModelChildrenListener(viewModel, childVm => HandleAttach(childVm, region: null, parentTracker: childParentTracker), childVm => { });
      }
    }

    /// <summary>
    /// Returns null when the contract has no definition.
    /// </summary>
    private ViewModelTracker AttachReporter(IViewModel viewModel, Type viewModelContractType, ViewModelTracker parentTracker)
    {
      ViewModelTracker tracker = mTrackingDefinitionCatalog.TryGetViewModelTrackingDefinition(viewModelContractType, out ViewModelTrackingDefinition trackingDefinition)
        ? new ViewModelTracker(mViewActionEventTracker, this, viewModel, trackingDefinition, parentTracker)
        : null;

      return tracker;
    }

    private void OnRegistered(object sender, RegionNavigationEventArgs e)
    {
      // Navigations without a view model are ignored, leaving the region's previous key in place.
      if (e.ViewModel != null)
      {
        HandleAttach(e.ViewModel, e.Region);
      }
    }

    TrackingKey IRegionCurrentViewTrackingInfo.GetCurrent(Region region)
    {
      Check.NotNull(region, nameof(region));
      // Unknown regions read as None, the same value stored when a navigated view had no
      // standalone explicit placement.
      return mCurrentViewKeysByRegion.TryGetValue(region, out TrackingKey k) ? k : TrackingKey.None;
    }
  }

  internal sealed class ViewModelTracker
  {
    private readonly IViewModel mViewModel;
    private readonly ViewModelTrackingDefinition mTrackingDefinition;
    private readonly ViewModelTracker mParentTracker;
    private readonly IViewActionEventTracker mViewActionEventTracker;
    private readonly IRegionCurrentViewTrackingInfo mRegionCurrentViewTrackingInfo;
    /// <summary>
    /// Unsubscribe and dispose actions added by the three Bind methods, run when the view model is
    /// cleaned up.
    /// </summary>
    private readonly List<Action> mCleanupActions;
    /// <summary>
    /// Maps resolved property names to property-set definitions, filtering the single PropertySet
    /// subscription.
    /// </summary>
    private readonly Dictionary<string, PropertyTrackingDefinition> mPropertyChangedLookup;

    public ViewModelTracker(
      IViewActionEventTracker viewActionEventTracker,
      IRegionCurrentViewTrackingInfo regionCurrentViewTrackingInfo,
      IViewModel viewModel,
      ViewModelTrackingDefinition trackingDefinition,
      ViewModelTracker parenTracker)
    {
      Check.NotNull(viewActionEventTracker, nameof(viewActionEventTracker));
      Check.NotNull(regionCurrentViewTrackingInfo, nameof(regionCurrentViewTrackingInfo));
      Check.NotNull(viewModel, nameof(viewModel));
      Check.NotNull(trackingDefinition, nameof(trackingDefinition));

      mViewActionEventTracker = viewActionEventTracker;
      mRegionCurrentViewTrackingInfo = regionCurrentViewTrackingInfo;
      mViewModel = viewModel;
      mTrackingDefinition = trackingDefinition;
      mParentTracker = parenTracker;
      mCleanupActions = new List<Action>();
      mPropertyChangedLookup = new Dictionary<string, PropertyTrackingDefinition>();

      mViewModel.CleanedUp += OnViewModelCleaned;

      BindCommandTracking();
      BindPropertySetTracking();
      BindPropertyChangedTracking();
    }

    private static System.Reflection.PropertyInfo ResolvePropertyInViewModel(System.Type viewModelContractType, string propertyName)
    {
      // The contract is searched first, then each interface it inherits, because Type.GetProperty
      // on an interface does not return members of its base interfaces; the first match wins, and
      // null makes the Bind methods skip that definition.
      foreach (Type type in viewModelContractType.GetInterfaces().Prepend(viewModelContractType))
      {
        System.Reflection.PropertyInfo p =
          type.GetProperty(propertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

        if (p != null)
        {
          return p;
        }
      }

      return null;
    }

    public TrackingKey TrackViewEvent()
    {
      // Derived placements return None here, so a region's current key is only ever a real key
      // when set by a standalone explicit view.
      if (mTrackingDefinition.PlacementSource.IsStandalone &&
          mTrackingDefinition.PlacementSource is ExplicitPlacementSource explicitPlacementSource)
      {
        TrackingKey key = explicitPlacementSource.Definition.PlacementFunc(mViewModel);
        object notes = explicitPlacementSource.Definition.NotesFunc?.Invoke(mViewModel);
        mViewActionEventTracker.TrackView(key, notes);
        return key;
      }

      return TrackingKey.None;

    }

    /// <summary>
    /// Placement is resolved per action, not cached, so explicit keys reflect current view model
    /// state and region keys follow later navigations. A derive-parent placement with no parent, or
    /// whose parent chain fails, returns false.
    /// </summary>
    private bool TryResolveCurrentPlacementKey(out TrackingKey key)
    {
      if (mTrackingDefinition.PlacementSource is ExplicitPlacementSource explicitPlacementSource)
      {
        key = explicitPlacementSource.Definition.PlacementFunc(mViewModel);
        return true;
      }

      if (mTrackingDefinition.PlacementSource is DeriveParentPlacementSource &&
          mParentTracker != null &&
          mParentTracker.TryResolveCurrentPlacementKey(out TrackingKey parentKey))
      {
        key = parentKey;
        return true;
      }

      if (mTrackingDefinition.PlacementSource is DeriveCurrentFromRegionPlacementSource deriveCurrent)
      {
        // Region lookup counts as resolved even when it yields None; callers still drop None keys.
        key = mRegionCurrentViewTrackingInfo.GetCurrent(deriveCurrent.Region);
        return true;
      }

      key = TrackingKey.None;
      return false;
    }

    private void OnViewModelCleaned(object sender, EventArgs e)
    {
      // Unsubscribing first means a second CleanedUp raise does not run the cleanup actions again.
      mViewModel.CleanedUp -= OnViewModelCleaned;

      foreach (Action cleanupAction in mCleanupActions)
      {
        cleanupAction();
      }
    }

    private void TrackAction(TrackingKey placementKey, PropertyTrackingDefinition definition, object data)
    {
      // A None action key drops the event before notes are computed.
      TrackingKey actionKey = definition.ActionFunc(mViewModel, data);
      if (actionKey != TrackingKey.None)
      {
        object notes = definition.NotesFunc?.Invoke(mViewModel, data);
        mViewActionEventTracker.TrackAction(placementKey, actionKey, notes);
      }
    }

    private void BindCommandTracking()
    {
      foreach (PropertyTrackingDefinition commandTrackingDefinition in mTrackingDefinition.CommandTrackingDefinitions)
      {
        System.Reflection.PropertyInfo propertyInfoResolved =
          ResolvePropertyInViewModel(mTrackingDefinition.ViewModelContractType, commandTrackingDefinition.PropertyName);

        if (propertyInfoResolved != null)
        {
          // The command is read once here, so cleanup unsubscribes from this instance even if the
          // property is later replaced.
          IPresentationCommand command = (IPresentationCommand)propertyInfoResolved.GetValue(mViewModel);

          // A local function gives one delegate instance that cleanup can remove, and it captures
          // this iteration's definition.
          void OnExecute(object sender, ValueEventArgs<object> e)
          {
            if (TryResolveCurrentPlacementKey(out TrackingKey key) && key != TrackingKey.None)
            {
              TrackAction(key, commandTrackingDefinition, e.Value);
            }
          }

          command.Executing += OnExecute;

          mCleanupActions.Add(() => command.Executing -= OnExecute);
        }
      }
    }

    private void BindPropertySetTracking()
    {
      // One PropertySet subscription serves all property-set definitions, added even when the list
      // is empty.
      mViewModel.PropertySet += OnPropertySet;
      mCleanupActions.Add(() => mViewModel.PropertySet -= OnPropertySet);

      foreach (PropertyTrackingDefinition propertySetTrackingDefinition in mTrackingDefinition.PropertySetTrackingDefinitions)
      {
        System.Reflection.PropertyInfo propertyInfoResolved =
          ResolvePropertyInViewModel(mTrackingDefinition.ViewModelContractType, propertySetTrackingDefinition.PropertyName);

        if (propertyInfoResolved != null)
        {
          // Dictionary.Add throws if two definitions resolve to the same property name.
          mPropertyChangedLookup.Add(propertyInfoResolved.Name, propertySetTrackingDefinition);
        }
      }

    }

    private void BindPropertyChangedTracking()
    {
      foreach (PropertyTrackingDefinition propertyChangedTrackingDefinition in mTrackingDefinition.PropertyChangedTrackingDefinitions)
      {
        System.Reflection.PropertyInfo propertyInfoResolved =
          ResolvePropertyInViewModel(mTrackingDefinition.ViewModelContractType, propertyChangedTrackingDefinition.PropertyName);

        if (propertyInfoResolved != null)
        {
          // The callback re-reads the current value through reflection instead of taking it from
          // the notification.
          var binding = mViewModel.Bind(propertyInfoResolved.Name, () =>
          {
            if (TryResolveCurrentPlacementKey(out TrackingKey key) && key != TrackingKey.None)
            {
              object value = propertyInfoResolved.GetValue(mViewModel);
              TrackAction(key, propertyChangedTrackingDefinition, value);
            }
          });

          mCleanupActions.Add(binding.Dispose);
        }
      }
    }

    private void OnPropertySet(object sender, PropertySetEventArgs e)
    {
      // The value tracked is the one carried by the event.
      if (mPropertyChangedLookup.TryGetValue(e.PropertyName, out PropertyTrackingDefinition definition) &&
          TryResolveCurrentPlacementKey(out TrackingKey key) && key != TrackingKey.None)
      {
        TrackAction(key, definition, e.Value);
      }
    }
  }
}
