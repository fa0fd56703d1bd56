/*
 * Tells observers whether a plugin replaces the home screen, judged by how many plugins are
 * registered for IHomeWorkflow. Initialize subscribes to the catalog's collection changes and
 * Dispose removes that handler. Change notifications therefore only arrive between those two
 * calls.
 */
using System.Collections.Specialized;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows.Dashboard;

namespace Suite.Client.Presentation.Workflows.Dashboard
{
    internal class HomeInfoService : NotifyPropertyChanged, IHomeInfoService
    {
        private readonly IPluginCatalog<IHomeWorkflow> _homeWorkflowPluginCatalog;

        public HomeInfoService(
            [NotNull] IPluginCatalog<IHomeWorkflow> homeWorkflowPluginCatalog)
        {
            Check.NotNull(homeWorkflowPluginCatalog, nameof(homeWorkflowPluginCatalog));

            _homeWorkflowPluginCatalog = homeWorkflowPluginCatalog;
        }

        /// <summary>
        /// This is true only for exactly one plugin; zero plugins, or two or more, give false.
        /// HomeWorkflowFactory makes the same choice.
        /// </summary>
        public bool IsHomeSubstituted => _homeWorkflowPluginCatalog.Plugins.Count == 1;

        public void Initialize()
        {
            _homeWorkflowPluginCatalog.Plugins.CollectionChanged += CollectionChanged;
        }

        public void Dispose()
        {
            _homeWorkflowPluginCatalog.Plugins.CollectionChanged -= CollectionChanged;
        }

        /// <summary>
        /// A change is raised on every collection event, even when the result of the count test
        /// stays the same.
        /// </summary>
        private void CollectionChanged(object _, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(IsHomeSubstituted));
        }
    }
}
