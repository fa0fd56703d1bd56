/*
 * Stores tracking definitions keyed by view model contract type, acting both as the place they are
 * registered and the catalog trackers look them up in; every dictionary access is under one lock.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Internal
{
  internal sealed class ViewModelTrackingDefinitionRegistrar :
    IViewModelTrackingDefinitionRegistrar,
    IViewModelTrackingDefinitionCatalog
  {
    private readonly Dictionary<Type, ViewModelTrackingDefinition> mRegisteredDefinitions;
    private readonly object mLock;

    public ViewModelTrackingDefinitionRegistrar()
    {
      mRegisteredDefinitions = new Dictionary<Type, ViewModelTrackingDefinition>();
      mLock = new object();
    }

    public IDisposable Register(ViewModelTrackingDefinition trackingDefinition)
    {
      Check.NotNull(trackingDefinition, nameof(trackingDefinition));

      lock (mLock)
      {
        // Dictionary.Add throws on a second definition for the same contract type, so a type must
        // be unregistered before registering again.
        mRegisteredDefinitions.Add(trackingDefinition.ViewModelContractType, trackingDefinition);
      }

      return Disposable.Create(() =>
      {
        lock (mLock)
        {
          // Removal is by contract type, so disposing a stale registration also removes a newer
          // definition registered for that type.
          mRegisteredDefinitions.Remove(trackingDefinition.ViewModelContractType);
        }
      });
    }

    public bool TryGetViewModelTrackingDefinition(Type viewModelContractType, out ViewModelTrackingDefinition trackingDefinition)
    {
      Check.NotNull(viewModelContractType, nameof(viewModelContractType));

      lock (mLock)
      {
        return mRegisteredDefinitions.TryGetValue(viewModelContractType, out trackingDefinition);
      }
    }
  }
}
