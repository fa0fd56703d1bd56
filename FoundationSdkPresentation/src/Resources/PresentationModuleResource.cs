/*
 * Wraps a WPF ResourceDictionary that is built lazily, by default from URIs a derived class
 * supplies. Child module resources can be added under string keys; the first Add for a key merges
 * the child's dictionary into this one, and further Adds only raise a reference count. Remove
 * lowers the count and unmerges the dictionary once no references remain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Foundation.Annotations;
using Foundation.Sdk.Composition.Resources;

namespace Foundation.Sdk.Presentation.Resources
{
    public partial class PresentationModuleResource : IPresentationModuleResource, IModuleResource
    {
        /// <summary>
        /// Any Add or Remove that changes merged dictionaries forces this to be built.
        /// </summary>
        private readonly Lazy<ResourceDictionary> resourceDictionaryDeferred;
        private readonly Dictionary<string, TrackableResource> resourcesByKey;

        /// <summary>
        /// Counts how many Adds under one key are still outstanding; the count starts at zero, and
        /// Ref and Unref return the same instance so calls can be chained.
        /// </summary>
        private class TrackableResource
        {
            private int referenceCount;
            private readonly IPresentationModuleResource resource;

            public TrackableResource(IPresentationModuleResource resource)
            {
                Check.NotNull(resource, nameof(resource));
                this.resource = resource;
                referenceCount = 0;
            }

            public IPresentationModuleResource Resource => resource;

            public bool IsHeld => referenceCount > 0;

            public TrackableResource Ref()
            {
                referenceCount++;
                return this;
            }

            public TrackableResource Unref()
            {
                referenceCount--;
                return this;
            }
        }

        /// <summary>
        /// The dictionary merges the dictionaries of GetResourceUris, built on first use.
        /// </summary>
        public PresentationModuleResource()
        {
            // Deferring the virtual GetResourceUris call into the Lazy makes it run on first
            // dictionary access, not during base construction.
            resourceDictionaryDeferred = new Lazy<ResourceDictionary>(() => BuildMergedDictionary(GetResourceUris()));
            resourcesByKey = new Dictionary<string, TrackableResource>();
        }

        /// <summary>
        /// The dictionary merges the dictionaries at the given URIs, built on first use.
        /// </summary>
        protected PresentationModuleResource(params Uri[] uris)
            : this(new Lazy<ResourceDictionary>(() => BuildMergedDictionary(uris)))
        {
        }

        public PresentationModuleResource(Lazy<ResourceDictionary> resourceDictionary)
        {
            Check.NotNull(resourceDictionary, nameof(resourceDictionary));
            resourceDictionaryDeferred = resourceDictionary;
            resourcesByKey = new Dictionary<string, TrackableResource>();
        }

        public ResourceDictionary ResourceDictionary => resourceDictionaryDeferred.Value;

        /// <summary>
        /// For a key already present, only its count rises and the new resource argument is
        /// ignored. Otherwise the cast requires an IPresentationModuleResource. Example: Add("x")
        /// twice gives a count of 2 with the dictionary merged once.
        /// </summary>
        public bool Add(string key, IModuleResource resource)
        {
            if(resourcesByKey.TryGetValue(key, out var existingResource))
            {
                existingResource.Ref();
                return false;
            }

            var presentationResource = (IPresentationModuleResource)resource;

            resourcesByKey.Add(key, (new TrackableResource(presentationResource)).Ref());
            resourceDictionaryDeferred.Value.MergedDictionaries.Add( ((IPresentationModuleResource) resource).ResourceDictionary);
            return true;
        }

        /// <summary>
        /// Continuing the example, the first Remove("x") drops the count to 1 and returns false;
        /// the second drops it to 0, unmerges the dictionary and returns true. Unknown keys return
        /// false.
        /// </summary>
        public bool Remove(string key)
        {
            if(resourcesByKey.TryGetValue(key, out var existingResource))
            { 
                if(existingResource.Unref().IsHeld is false)
                {
                    resourceDictionaryDeferred.Value.MergedDictionaries.Remove(existingResource.Resource.ResourceDictionary);
                    return resourcesByKey.Remove(key);
                }
            }
            return false;
        }

        /// <summary>
        /// Lookup does not change the reference count.
        /// </summary>
        public bool TryGetResource(string key, out IModuleResource resource)
        {
            if(resourcesByKey.TryGetValue(key, out var existingResource) is true)
            {
                resource = existingResource.Resource;
                return true;
            }

            resource = null;
            return false;
        }

        /// <summary>
        /// The dictionaries a derived resource brings; none by default.
        /// </summary>
        protected virtual IEnumerable<Uri> GetResourceUris()
        {
            return Array.Empty<Uri>();
        }

        /// <summary>
        /// GetCallingAssembly names the assembly whose code called this method, so from an assembly
        /// named MyModule, "Themes/Generic.xaml" becomes "/MyModule;component/Themes/Generic.xaml".
        /// </summary>
        protected static Uri BuildUri(string relativePath)
        {
            var callingAssembly = Assembly.GetCallingAssembly();
            return new Uri($"/{callingAssembly.GetName().Name};component/{relativePath}", UriKind.Relative);
        }

        /// <summary>
        /// Each URI becomes its own merged child, in sequence order; setting Source loads the
        /// dictionary at that URI. An empty sequence gives an empty dictionary.
        /// </summary>
        private static ResourceDictionary BuildMergedDictionary(IEnumerable<Uri> uris)
        {
            Check.NotNull(uris, nameof(uris));
            var dictionary = new ResourceDictionary();

            foreach(var uri in uris)
            {
                var newResourceDictionary = new ResourceDictionary { Source = uri };
                dictionary.MergedDictionaries.Add(newResourceDictionary);
            }
            return dictionary;
        }
    }
}
