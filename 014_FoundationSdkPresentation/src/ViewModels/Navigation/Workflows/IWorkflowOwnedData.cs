using System;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows
{
    /// <summary>
    /// Data a workflow owns: each history entry keeps its own clone and disposes it.
    /// </summary>
    public interface IWorkflowOwnedData : IDisposable
    {
        object Clone();
    }
}
