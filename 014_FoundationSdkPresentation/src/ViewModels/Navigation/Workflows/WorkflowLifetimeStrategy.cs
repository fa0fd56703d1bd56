/*
 * Ties the unloading of a workflow to its Exited event: RegisterUnloadAction subscribes a handler
 * that, on the first Exited whose sender is an IWorkflow, unsubscribes itself and awaits the
 * supplied unload function.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows
{
  public sealed class WorkflowLifetimeStrategy: ILifetimeStrategy<IWorkflow>
  {
    [SuppressMessage("Fody", "AsyncFixer01:Unnecessary async/await usage", Justification = "Fody")]
    public void RegisterUnloadAction(IWorkflow service, Func<Task> unloadActionFunc)
    {
      Check.NotNull(service,
        nameof(service));
      Check.NotNull(unloadActionFunc,
        nameof(unloadActionFunc));

      async void OnExited(object sender, EventArgs _)
      {
        var wf = sender as IWorkflow;
        if (wf != null)
        {
          // Unsubscribing before awaiting keeps a later Exited from starting the unload again.
          wf.Exited -= OnExited;
          await unloadActionFunc()
            .ConfigureAwait(false);
        }
      }

      service.Exited += OnExited;
    }
  }
}
