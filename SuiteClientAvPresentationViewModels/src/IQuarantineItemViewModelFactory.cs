using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// This defines the dependency injectable factory for creating quarantine files view models.
    /// </summary>
    internal interface IQuarantineItemViewModelFactory
    {
        /// <summary>
        /// This creates a <see cref="IQuarantineItemViewModel"/>.
        /// </summary>
        /// <param name="quarantinedItem">This is the <see cref="IQuarantinedItem"/> that is encapsulated by the
        /// view model created.</param>
        /// <param name="workflowDataAcceptor">This is the <see cref="IWorkflowDataAcceptor"/>.</param>
        /// <returns>The view model created.</returns>
        IQuarantineItemViewModel Create(IQuarantinedItem quarantinedItem, IWorkflowDataAcceptor workflowDataAcceptor);
    }
}
