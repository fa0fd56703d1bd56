/*
 * Partial class exported to the composition container as a non-shared scope service, so each
 * requesting scope gets its own instance; here it adds only an empty Dispose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Foundation.Composition;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Av.Presentation
{
    [Export(typeof(IContainerScopeService))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    //this class only serves to provide metadata to the locators
    internal sealed partial class AvPresentationTrackingDefinitions : IContainerScopeService
    {
        #region IDisposable
        /// <summary>
        /// The body is empty, so disposing an instance releases nothing and cannot throw.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We want to ensure all disposables are actually disposed for OLE objects, so cannot let partial fail")]
        public void Dispose()
        {
        }
        #endregion
    }
}
