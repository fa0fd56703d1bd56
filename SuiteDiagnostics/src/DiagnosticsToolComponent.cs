using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Common.Time;
using Foundation.Composition;
using Foundation.Diagnostics.AppDiagnostics;
using Foundation.Logging.NLog;
using Foundation.Sdk;
using Suite.Common;
using Suite.Diagnostics.ErrorTracker;
using Suite.Diagnostics.Sentry;

namespace Suite.Diagnostics
{
	/// <summary>
	/// The diagnostics tool's services without its window: the product's identity and paths, the
	/// report gathering, the repair fixes and the error trackers the reports are sent to.
	/// </summary>
	public sealed class DiagnosticsToolComponent : AggregatedComponent
	{
		private readonly IRunOptions runOptions;

		public DiagnosticsToolComponent(IRunOptions runOptions)
		{
			this.runOptions = Check.NotNull(runOptions, nameof(runOptions));
		}

		protected override IEnumerable<ICompositionComponent> EnumerateComponents()
		{
			yield return new NLogComponent();
			yield return CompositionComponent.Create(registrar =>
			{
				registrar.RegisterInstance(this.runOptions);
				registrar.RegisterSingleton<ICallerIdentity, CallerIdentity>();
				registrar.RegisterSingleton<IStaticProductInfo, SuiteStaticProductInfo>();
				registrar.RegisterSingleton<IProductInstance, SuiteProductInstance>();
				registrar.RegisterSingleton<IPathCatalog, SuitePathCatalog>();
				registrar.RegisterSingleton<ICalendarTimeService, SystemCalendarTimeService>();
				registrar.RegisterSingleton<IComputerSystem, ComputerSystem>();
			});
			yield return new AppDiagnosticsComponent();
			yield return new UpdateDiagnosticsComponent();
			yield return new SuiteDiagnosticsComponent();
			// The App Center component stays out: its application secret is blank, and the App
			// Center channel refuses to be built with a blank secret.
			yield return new SuiteSentryComponent();
			yield return new CompositeErrorTrackerComponent();
		}
	}
}
