/*
 * Describes the home workflow as a workflow factory paired with a Type, plus a factory interface
 * that exposes that pair.
 */
using System;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Presentation.Workflows.Dashboard
{
    public interface IHomeWorkflow
    {
        IFactory<IWorkflow> Factory { get; }
        Type Type { get; }
    }

    public interface IHomeWorkflowFactory
    {
        IHomeWorkflow HomeWorkflow { get; }
    }
}
