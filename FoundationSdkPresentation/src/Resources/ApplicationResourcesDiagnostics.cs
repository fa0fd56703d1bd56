/*
 * Finds resource keys that are defined more than once across the application's resource dictionary
 * tree. Initialize subscribes to the resource-change notification and Dispose removes the same
 * handler. Each change triggers CheckResourceKeys, which walks the root dictionary and its merged
 * dictionaries with one shared set of seen keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Composition.Resources;

namespace Foundation.Sdk.Presentation.Resources
{
    internal sealed class ApplicationResourcesDiagnostics : IContainerScopeService, IDisposable
    {
        private readonly INotifyApplicationResourcesChanged notifyApplicationResourcesChanged;
        private readonly IApplication application;

        [UsedImplicitly]
        public ApplicationResourcesDiagnostics(INotifyApplicationResourcesChanged notifyApplicationResourcesChanged, IApplication application)
        {
            Check.NotNull(notifyApplicationResourcesChanged, nameof(notifyApplicationResourcesChanged));
            Check.NotNull(application, nameof(application));

            this.notifyApplicationResourcesChanged = notifyApplicationResourcesChanged;
            this.application = application;
        }

        [UsedImplicitly]
        public void Initialize()
        {
            notifyApplicationResourcesChanged.ResourcesChanged += NotifyApplicationResourcesChangedOnResourcesChanged;
        }

        [UsedImplicitly]
        public void Dispose()
        {
            notifyApplicationResourcesChanged.ResourcesChanged -= NotifyApplicationResourcesChangedOnResourcesChanged;
        }

        /// <summary>
        /// Yields each key whose string form was already seen, first in this dictionary and then
        /// recursively in every merged dictionary, depth first. Because the set is shared across
        /// the recursion, duplicates are also found between dictionaries: if the root defines "A"
        /// and a merged dictionary defines "A" again, the second one is yielded. Keys of different
        /// types with the same ToString text count as duplicates.
        /// </summary>
        private static IEnumerable<string> CollectKeys(HashSet<string> hashSet, ResourceDictionary resourceDictionary)
        {
            foreach(var key in resourceDictionary.Keys)
            {
                // Add returns true for a first sighting, so only repeated keys fall through to the
                // yield.
                if(hashSet.Add(key.ToString()))
                {
                    continue;
                }
                yield return key.ToString();
            }

            foreach (var mergedDictionary in resourceDictionary.MergedDictionaries.SelectMany(mergedDictionary => CollectKeys(hashSet, mergedDictionary)))
            {
                yield return mergedDictionary;
            }
        }

        private void NotifyApplicationResourcesChangedOnResourcesChanged(object? _, System.EventArgs e)
        {
            CheckResourceKeys();
        }

        private void CheckResourceKeys()
        {
            // Nothing is checked when the application's resources are not an
            // IPresentationModuleResource.
            if(application.Resources is IPresentationModuleResource applicationResource)
            {
                // The walk is lazy, so Any() runs it only until the first repeated key is yielded,
                // or to the end if there is none.
                CollectKeys(new HashSet<string>(), applicationResource.ResourceDictionary).Any();
            }
        }
    }
}
