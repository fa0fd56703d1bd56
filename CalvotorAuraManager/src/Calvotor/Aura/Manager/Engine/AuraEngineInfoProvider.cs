/*
 * Keeps one immutable snapshot of the engine and driver package versions, the native component
 * versions and the last update date, and republishes it when any source changes. Initialize
 * subscribes to four change events and then builds the first full snapshot. Each event handler
 * recomputes only its own part through Update, which also refreshes UpdatedAt on every call.
 * Update swaps the new snapshot in atomically and raises EngineInfoChanged only when the record's
 * value actually differs. Dispose removes the same four subscriptions.
 */
using System;
using System.Threading;
using Calvotor.Abstractions.Engine;
using Calvotor.Aura.Communicator.Services;
using Calvotor.Aura.Manager.State;
using Calvotor.Aura.Manager.Update.PackageUpdater;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Manager.Engine
{
	internal class AuraEngineInfoProvider : IEngineInfoProvider, IInitializable, IDisposable
	{
		private readonly ILogger _logger;
		private readonly IDriversInstallationProvider _driversInstallationProvider;
		private readonly IDriverPackageInfoProvider _driverPackageInfoProvider;
		private readonly IEngineInstallationProvider _engineInstallationProvider;
		private readonly IEnginePackageInfoProvider _enginePackageInfoProvider;
		private readonly IEngineNativeVersionsProvider _engineNativeVersionsProvider;
		private readonly IUpdateService _updateService;
		private readonly IEngineManager _engineManager;
		/// <summary>
		/// Starts as an empty record so EngineInfo is non-null before Initialize. It is replaced
		/// wholesale and never mutated, which lets Update compare and swap the reference.
		/// </summary>
		private AuraEngineInfo _engineInfo = new AuraEngineInfo();

		public AuraEngineInfoProvider(
			ILogger<AuraEngineInfoProvider> logger,
			IDriversInstallationProvider driversInstallationProvider,
			IDriverPackageInfoProvider driverPackageInfoProvider,
			IEngineInstallationProvider engineInstallationProvider,
			IEnginePackageInfoProvider enginePackageInfoProvider,
			IEngineNativeVersionsProvider engineNativeVersionsProvider,
			IUpdateService updateService,
			IEngineManager engineManager)
		{
			Check.NotNull(logger, nameof(logger));
			Check.NotNull(driversInstallationProvider, nameof(driversInstallationProvider));
			Check.NotNull(driverPackageInfoProvider, nameof(driverPackageInfoProvider));
			Check.NotNull(engineInstallationProvider, nameof(engineInstallationProvider));
			Check.NotNull(enginePackageInfoProvider, nameof(enginePackageInfoProvider));
			Check.NotNull(engineNativeVersionsProvider, nameof(engineNativeVersionsProvider));
			Check.NotNull(updateService, nameof(updateService));
			Check.NotNull(engineManager, nameof(engineManager));

			_logger = logger;
			_driversInstallationProvider = driversInstallationProvider;
			_driverPackageInfoProvider = driverPackageInfoProvider;
			_engineInstallationProvider = engineInstallationProvider;
			_enginePackageInfoProvider = enginePackageInfoProvider;
			_engineNativeVersionsProvider = engineNativeVersionsProvider;
			_updateService = updateService;
			_engineManager = engineManager;
		}
		public event EventHandler? EngineInfoChanged;
		public EngineInfo EngineInfo => _engineInfo;

		public void Initialize()
		{
			_driversInstallationProvider.InstallationStateChanged += HandleDriverInstallationStateChanged;
			_engineInstallationProvider.InstallationStateChanged += HandleEngineInstallationStateChanged;
			_engineNativeVersionsProvider.VersionsChanged += OnVersionsChanged;
			_engineManager.StateChanged += OnEngineManagerStateChanged;

			// Subscribing before this first read means a change that lands during the read still
			// triggers its own Update, so no source change is missed. The three steps compose: the
			// driver version first, then the engine package version, then the native versions,
			// each building on the previous record.
			Update(currentState => UpdateVersions(UpdateEnginePackageVersion(UpdateDriverPackageVersion(currentState))));
		}

		public void Dispose()
		{
			_driversInstallationProvider.InstallationStateChanged -= HandleDriverInstallationStateChanged;
			_engineInstallationProvider.InstallationStateChanged -= HandleEngineInstallationStateChanged;
			_engineNativeVersionsProvider.VersionsChanged -= OnVersionsChanged;
			_engineManager.StateChanged -= OnEngineManagerStateChanged;
		}

		/// <summary>
		/// Optimistic lock-free update: it computes a new record from a snapshot and publishes it
		/// only if _engineInfo still holds that snapshot. If another thread swapped it in the
		/// meantime, CompareExchange returns a different reference and the loop retries with the
		/// fresh value, so concurrent handlers never overwrite each other's changes.
		/// </summary>
		private void Update(Func<AuraEngineInfo, AuraEngineInfo> getNewState)
		{
			while (true)
			{
				var currentInfo = _engineInfo;
				var newInfo = getNewState(currentInfo);

				try
				{
					// UpdatedAt is refreshed whichever part triggered the call. These three
					// exception types are treated as having no known date and are stored as null
					// rather than propagated.
					newInfo = newInfo with { UpdatedAt = _updateService.GetLastUpdateDate() };
				}
				catch (Exception e) when (e is InvalidOperationException or ArgumentException or FormatException)
				{
					newInfo = newInfo with { UpdatedAt = null };
				}

				// Record equality compares values, so an unchanged result ends the loop without a
				// swap or an event. For example, a driver event that yields the same version and
				// the same date stays silent.
				if (currentInfo == newInfo)
				{
					break;
				}

				if (ReferenceEquals(Interlocked.CompareExchange(ref _engineInfo, newInfo, currentInfo), currentInfo))
				{
					_logger.LogDebug("Engine Info changed from {OldEngineInfo} to {NewEngineInfo}", currentInfo, newInfo);
					// Raised once per successful swap, after the new value is already visible
					// through EngineInfo.
					EngineInfoChanged.SafeInvoke(this, EventArgs.Empty);
					break;
				}
			}
		}

		private AuraEngineInfo UpdateDriverPackageVersion(AuraEngineInfo engineInfo) => engineInfo with { DriverPackageVersion = GetDriverPackageVersion() };
		private AuraEngineInfo UpdateEnginePackageVersion(AuraEngineInfo engineInfo) => engineInfo with { EnginePackageVersion = GetEnginePackageVersion() };
		private AuraEngineInfo UpdateVersions(AuraEngineInfo engineInfo) => engineInfo with
		{
			ProductVersion = _engineNativeVersionsProvider.ProductVersion,
			VirusVersion = _engineNativeVersionsProvider.VirusVersion,
			DatabaseVersion = _engineNativeVersionsProvider.DatabaseVersion,
			UpdateVersion = _engineNativeVersionsProvider.UpdateVersion,
			YrScanVersion = _engineNativeVersionsProvider.YrScanVersion,
			MLearnVersion = _engineNativeVersionsProvider.MLearnVersion,
		};

		private void HandleDriverInstallationStateChanged(object? sender, EventArgs e) => Update(UpdateDriverPackageVersion);
		private void HandleEngineInstallationStateChanged(object? sender, EventArgs e) => Update(UpdateEnginePackageVersion);
		private void OnVersionsChanged(object? sender, EventArgs e) => Update(UpdateVersions);
		/// <summary>
		/// The engine state itself isn't stored. The identity function makes Update re-read only
		/// UpdatedAt, so the event fires only if the last update date changed.
		/// </summary>
		private void OnEngineManagerStateChanged(object? sender, ValueChangedEventArgs<EngineState> e) => Update(engineInfo => engineInfo);

		/// <summary>
		/// Returns null when drivers are not installed, or when they are installed but the version
		/// can't be read. Only the second case logs an error.
		/// </summary>
		private Version? GetDriverPackageVersion()
		{
			var driverInstallationState = _driversInstallationProvider.InstallationState;
			if (driverInstallationState != DriverInstallationState.NotInstalled)
			{
				if (_driverPackageInfoProvider.TryGetVersion(out var driverVersion))
				{
					return driverVersion;
				}

				_logger.LogError("Driver installation state is {DriverInstallationState} but cannot retrieve driver package version", driverInstallationState);
			}

			return null;
		}

		/// <summary>
		/// Same rules as the driver lookup: null when not installed or when the version is
		/// unreadable, with an error logged only in the latter case.
		/// </summary>
		private Version? GetEnginePackageVersion()
		{
			var engineInstallationState = _engineInstallationProvider.InstallationState;
			if (engineInstallationState != EngineInstallationState.NotInstalled)
			{
				if (_enginePackageInfoProvider.TryGetVersion(out var engineVersion))
				{
					return engineVersion;
				}

				_logger.LogError("Engine installation state is {EngineInstallationState} but cannot retrieve engine package version", engineInstallationState);
			}

			return null;
		}
	}
}
