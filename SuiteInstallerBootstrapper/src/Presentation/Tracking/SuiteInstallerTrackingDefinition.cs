/*
 * Registers tracking definitions for the installer's view models with a registrar and keeps each
 * returned handle so it can be disposed later. Each definition ties one view model interface to a
 * placement name and ties some of its commands to action names reported when those commands
 * execute. Initialize must run first to fill the handle list; Dispose then disposes every handle
 * it holds, and does nothing if Initialize never ran.
 */
namespace Suite.Installer.Bootstrapper.Presentation.Tracking;

using System;
using System.Collections.Generic;
using System.Linq;

using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent;

using Suite.Installer.Bootstrapper.Presentation.ViewModels;

/// <summary>
/// Owns the registration handles for its own lifetime; the registrar itself is supplied by the
/// caller and is not disposed here.
/// </summary>
internal sealed class SuiteInstallerTrackingDefinition : IContainerScopeService, IDisposable
{
	private readonly IViewModelTrackingDefinitionRegistrar _registrar;
	/// <summary>
	/// One handle per registered definition, stored in the order the definitions are yielded.
	/// </summary>
	private readonly List<IDisposable> _registrations;

	public SuiteInstallerTrackingDefinition(IViewModelTrackingDefinitionRegistrar registrar)
	{
		// Rejects a null registrar at construction rather than letting Initialize fail later.
		Check.NotNull(registrar, nameof(registrar));
		_registrar = registrar;
		// Starts empty, so Dispose before Initialize iterates over nothing.
		_registrations = [];
	}

	public void Initialize()
	{
		// Select is lazy, so AddRange is what actually calls Register, once for each of the nine
		// definitions. A second call would register all nine again and hold eighteen handles.
		_registrations.AddRange(EnumerateDefinitions().Select(definition => _registrar.Register(definition)));
	}

	public void Dispose()
	{
		// Handles are disposed in registration order, and the list is not cleared afterwards.
		_registrations.ForEach(disposable => disposable.Dispose());
	}

	/// <summary>
	/// Iterator method, so every enumeration builds new definition objects instead of reusing
	/// earlier ones.
	/// </summary>
	private static IEnumerable<ViewModelTrackingDefinition> EnumerateDefinitions()
	{
		// The install and configure commands share one placement and are told apart only by their
		// action names, "btn_install" and "btn_configure".
		yield return TrackingDefinition.For<IStartupNotPresentViewModel>()
											 .Placement("scn_installation")
											 .WhenExecuted(vm => vm.InstallCommand, builder =>
											                                        {
																					  builder.Action("btn_install");
																					})
											 .WhenExecuted(vm => vm.ConfigureCommand, builder =>
											                                          {
																					    builder.Action("btn_configure");
																					  })
											 .Build();

		// Uses the same placement and install action as the view model above, so the two screens
		// report install clicks the same way.
		yield return TrackingDefinition.For<IStartupUpgradeViewModel>()
		                               .Placement("scn_installation")
		                               .WhenExecuted(vm => vm.InstallCommand, builder =>
		                                                                      {
																				  builder.Action("btn_install");
																				})
		                               .Build();

		// Uninstall, modify and repair are all reported under the uninstallation placement, each
		// with its own action name.
		yield return TrackingDefinition.For<IStartupPresentViewModel>()
		                               .Placement("scn_uninstallation")
		                               .WhenExecuted(vm => vm.UninstallCommand, builder =>
		                                                                        {
																					builder.Action("btn_uninstall");
																				})
		                               .WhenExecuted(vm => vm.ModifyCommand, builder =>
		                                                                     {
																				 builder.Action("btn_modify");
																			})
		                               .WhenExecuted(vm => vm.RepairCommand, builder =>
		                                                                     {
																				builder.Action("btn_repair");
																			})
		                               .Build();

		// The placement is computed from the view model when it is used: an Action of
		// PlanAction.Uninstall gives "scn_uninstallation_failed", and any other PlanAction gives
		// "scn_installation_failed".
		yield return TrackingDefinition.For<IErrorViewModel>()
		                               .Placement(vm => vm.Action == PlanAction.Uninstall ? "scn_uninstallation_failed" : "scn_installation_failed")
		                               .WhenExecuted(vm => vm.CloseCommand, builder =>
		                                                                    {
																			  builder.Action("btn_ok");
																		    })
		                               .Build();

		// Reuses the "btn_ok" action name seen on the error screen, so only the placement
		// separates the two.
		yield return TrackingDefinition.For<IInstallationFinishedViewModel>()
		                               .Placement("scn_installation_done")
		                               .WhenExecuted(vm => vm.DoneCommand, builder =>
		                                                                   {
																			 builder.Action("btn_ok");
																	       })
		                               .Build();

		// Apply is reported as "btn_ok" rather than under its own name, and back as "btn_back".
		yield return TrackingDefinition.For<IConfigureViewModel>()
		                               .Placement("scn_installation_configure")
		                               .WhenExecuted(vm => vm.ApplyCommand, builder =>
		                                                               {
																		  builder.Action("btn_ok");
														               })
		                               .WhenExecuted(vm => vm.BackCommand, builder =>
		                                                              {
																		 builder.Action("btn_back");
														               })
		                               .Build();

		// Takes its placement from the Main presentation region instead of a fixed string, because
		// the header is not tied to any one screen.
		yield return TrackingDefinition.For<IHeaderViewModel>()
		                               .PlacementFromRegion(PresentationRegions.Main)
		                               .WhenExecuted(vm => vm.CloseCommand, builder =>
		                                                                {
																		  builder.Action("btn_close");
														               })
																	   .WhenExecuted(vm => vm.MinimizeCommand, builder =>
																								   {
																																	  builder.Action("btn_minimize");
																													   })
																	   .WhenExecuted(vm => vm.HelpCommand, builder =>
																								   {
																																	  builder.Action("btn_help");
																													   })
		                               .Build();

		// Continue and cancel are the only commands tracked on this screen.
		yield return TrackingDefinition.For<ITornetorInstallationViewModel>()
		                               .Placement("scn_tornetor_detected")
		                               .WhenExecuted(vm => vm.ContinueCommand, builder =>
		                                                                   {
																			 builder.Action("btn_continue");
																	       })
		                               .WhenExecuted(vm => vm.CancelCommand, builder =>
		                                                                  {
																			 builder.Action("btn_cancel");
														               })
		                               .Build();

		// Retry and skip share the antivirus placement and are told apart only by their action
		// names.
		yield return TrackingDefinition.For<IAnotherAntivirusWarningViewModel>()
		                               .Placement("scn_antivirus_detected")
		                               .WhenExecuted(vm => vm.RetryCommand, builder =>
		                                                                   {
																			 builder.Action("btn_retry");
																	       })
		                               .WhenExecuted(vm => vm.SkipCommand, builder =>
		                                                                  {
																			 builder.Action("btn_skip");
														               })
		                               .Build();
	}
}
