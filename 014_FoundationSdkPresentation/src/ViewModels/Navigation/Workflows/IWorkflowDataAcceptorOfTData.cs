using System.Threading.Tasks;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows
{
    /// <summary>
    /// Acts on one kind of data submitted in a workflow, navigating it onward as needed.
    /// </summary>
    public interface IWorkflowDataAcceptor<in TData>
    {
        Task AcceptAsync(TData data, IWorkflowNavigator workflowNavigator);
    }
}
