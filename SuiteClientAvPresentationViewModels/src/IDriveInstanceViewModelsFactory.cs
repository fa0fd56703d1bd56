using Foundation.Common.Collections;
using System;
using System.Threading.Tasks;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The drive instance view model factory interface.
    /// </summary>
    internal interface IDriveInstanceViewModelsFactory
    {
        /// <summary>
        /// Creates a list of drive instance view model.
        /// </summary>
        /// <param name="onSelectionChanged">The on selection changed event handler.</param>
        /// <returns>The list of drive view models.</returns>
        Task<IObservableReadOnlyCollection<DriveInstanceViewModel>> Create(EventHandler onSelectionChanged);
    }
}
