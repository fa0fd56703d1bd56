using System.Threading.Tasks;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows
{
    /// <summary>
    /// Takes the data a page hands back to its workflow.
    /// </summary>
    public interface IWorkflowDataAcceptor
    {
        /// <summary>
        /// Stores the data for later pages and lets the workflow act on it.
        /// </summary>
        Task SubmitAsync<TData>(TData data)
            where TData : class;

        /// <summary>
        /// Only stores the data for later pages.
        /// </summary>
        void Push<TData>(TData data)
            where TData : class;
    }
}
