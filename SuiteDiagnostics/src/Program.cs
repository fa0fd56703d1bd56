using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Foundation.Composition;
using Foundation.Composition.SimpleInjector;
using Foundation.ErrorTracking.Dto;
using Foundation.Sdk;
using Newtonsoft.Json;
using NLog;
using Suite.Common.Diagnostics;
using Suite.Diagnostics.Presentation.Views;
using Suite.Diagnostics.Services;

namespace Suite.Diagnostics
{
	/// <summary>
	/// The diagnostics tool's start: it builds the container and either sends the exception it was
	/// launched with, or opens its window.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			SuiteLogging.InitLogging();
			try
			{
				var runOptions = new RunOptions(args);
				var builder = new SimpleInjectorCompositor()
					.Create(Assembly.GetExecutingAssembly().GetName().Name)
					.AddComponent(new DiagnosticsToolComponent(runOptions));
				if (runOptions.ExceptionFile == null)
				{
					builder.AddComponent(new DiagnosticsViewsComponent());
				}

				using var container = builder.Build();
				if (runOptions.ExceptionFile != null)
				{
					SendExceptionAsync(container.GetInstance<IAuraDiagnosticsService>(), runOptions).GetAwaiter().GetResult();
					return 0;
				}

				var exitCode = 0;
				var application = container.GetInstance<IApplication>();
				application.Exited += (_, e) => exitCode = e.Value;
				application.Run();
				return exitCode;
			}
			finally
			{
				LogManager.Shutdown();
			}
		}

		/// <summary>
		/// Collects a report and sends it with the exception the diagnostics launcher saved.
		/// </summary>
		private static async Task SendExceptionAsync(IAuraDiagnosticsService diagnosticsService, RunOptions runOptions)
		{
			var exception = JsonConvert.DeserializeObject<ExceptionInfo>(File.ReadAllText(runOptions.ExceptionFile));
			var report = await diagnosticsService.CollectAsync().ConfigureAwait(false);
			if (runOptions.IsCrash)
			{
				await diagnosticsService.SendCrashAsync(exception, report).ConfigureAwait(false);
			}
			else
			{
				await diagnosticsService.SendErrorAsync(exception, report).ConfigureAwait(false);
			}
		}
	}
}
