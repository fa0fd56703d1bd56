using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Rpc.Client;
using Suite.Client.Communication;
using Suite.Common.Communication.Commands;
using Suite.Common.Communication.Queries;
using System;
using System.Threading.Tasks;
using Bool = Foundation.Common.Bool;

namespace Suite.Client.Settings;

/// <summary>
/// Provides methods that helps us to deal with client's general settings. Such data is stored in configuration
/// and later on is applied to clients that are initialized.
/// </summary>
internal sealed class GeneralSettings : NotifyPropertyChanged, IGeneralSettings
{
	#region Properties

	/// <inheritdoc cref="IGeneralSettings.RunOnWindowsLaunch"/>
	public bool RunOnWindowsLaunch {
		get => _runOnWindowsLaunch;
		// Local changes are pushed to the service only when the value actually changed and no
		// refresh from the service is running; a refresh sets the same property and must not echo
		// the value back.
		set {
			bool update;
			lock (_lockRunOnWindowsLaunch)
				update = SetProperty(ref _runOnWindowsLaunch, value) && _setPropertyOperation == 0;
			if (update) {
				try {
					// A failed push is ignored and the local value is kept, so local state can
					// differ from the service until the next refresh.
					_serviceManagement.Execute(new UpdateClientSettingsCommand { RunOnWindowsLaunch = _runOnWindowsLaunch });
				} catch (ServiceCommunicationException)
				{ }
			}
		}
	}

	/// <inheritdoc cref="IGeneralSettings.StartMinimized"/>
	public bool StartMinimized {
		get => _startMinimized;
		set {
			// Start minimized and show notifications are kept only in the local data container and
			// are never sent to the service.
			if (SetProperty(ref _startMinimized, value)) {
				_startMinimizedData.Value = value;
			}
		}
	}

	public bool ShowNotifications {
		get => _showNotifications;
		set {
			if (SetProperty(ref _showNotifications, value)) {
				_showNotificationsData.Value = value;
			}
		}
	}

	/// <inheritdoc cref="IGeneralSettings.AutoUpdateEnabled"/>
	public bool AutoUpdateEnabled {
		get => _autoUpdateEnabled;
		// Same guard as RunOnWindowsLaunch, but a failed push restores the previous value so the
		// setting does not claim a state the service never accepted.
		set {
			bool update;
			lock (_lockAutoUpdateEnabled)
				update = SetProperty(ref _autoUpdateEnabled, value) && _setAutoUpdateOperation == 0;
			// do not handle all exceptions
			if (update) {
				try {
					_serviceManagement.Execute(
						!_autoUpdateEnabled 
							? new DisableApplicationUpdateSettingCommand() 
							: new EnableApplicationUpdateSettingCommand());
				} catch (ServiceCommunicationException) {
					// let the next query handle this situation
					SetProperty(ref _autoUpdateEnabled, !value);
				}
			}
		}
	}

	#endregion
	#region Construction

	/// <summary>
	/// Initializes a new instance of the <see cref="GeneralSettings"/> class.
	/// </summary>
	/// <param name="serviceManagement">Holds the service management object used to communicate with Server.</param>
	/// <param name="communicationInvalidatedActions">Holds root communication invalidated actions object.</param>
	/// <param name="dataContainer">The data container where general settings will be saved.</param>
	/// <exception cref="ArgumentNullException"><paramref name="serviceManagement"/> can not be <see langword="null"/>.</exception>
	/// <exception cref="ArgumentNullException"><paramref name="communicationInvalidatedActions"/> can not be <see langword="null"/>.</exception>
	/// <exception cref="ArgumentNullException"><paramref name="dataContainer"/> can not be <see langword="null"/>.</exception>
	public GeneralSettings(IServiceManagement serviceManagement, ICommunicationInvalidatedActions communicationInvalidatedActions, IDataContainer dataContainer)
	{
		// Capacity of one matches the single registration added in Initialize.
		_disposables = new DisposableBag(1);
		_lockRunOnWindowsLaunch = new object();
		_lockAutoUpdateEnabled = new object();

		// Locks are created before the argument checks; the checks throw before any field depends
		// on them.
		Check.NotNull(serviceManagement, nameof(serviceManagement));
		Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));
		Check.NotNull(dataContainer, nameof(dataContainer));

		_serviceManagement = serviceManagement;
		_communicationInvalidatedActions = communicationInvalidatedActions;
		// Defaults apply when nothing is stored yet: not minimized, notifications shown.
		_startMinimizedData = dataContainer.CreateValuable(Settings.Properties.Resources.StartMinimizedKey, Bool.False);
		_showNotificationsData = dataContainer.CreateValuable(Settings.Properties.Resources.ShowNotificationsKey, Bool.True);
	}

	/// <inheritdoc cref="IInitializable.Initialize"/>
	public void Initialize()
	{
		// Every time communication is invalidated, the service-owned settings are fetched again.
		_disposables.Add(_communicationInvalidatedActions
			.RegisterRootAction(SetAllClientSettingsAsync));
		// Backing fields are set directly so loading stored values does not write them back or
		// raise change notifications.
		_startMinimized = _startMinimizedData.Value;
		_showNotifications = _showNotificationsData.Value;
	}

	/// <inheritdoc cref="IDisposable.Dispose"/>
	public void Dispose()
	{
		_disposables.Dispose();
	}

	#endregion
	#region Methods

	/// <summary>
	/// The two queries fail independently: losing one does not skip the other, and a failed query
	/// leaves the current value unchanged.
	/// </summary>
	private async Task SetAllClientSettingsAsync()
	{
		try
		{
			var clientSettings = await _serviceManagement.RequestAsync(new ClientSettingsQuery()).ConfigureAwait(false);
			lock (_lockRunOnWindowsLaunch)
			{
				// The counter is raised under the same lock the setter takes; the lock is
				// re-entrant on this thread, and while the counter is non-zero the setter only
				// stores the value.
				_setPropertyOperation++;
				try
				{
					RunOnWindowsLaunch = clientSettings.RunOnWindowsLaunch;
				}
				finally
				{
					_setPropertyOperation--;
				}
			}
		}
		catch (ServiceCommunicationException)
		{ }
		try
		{
			var updateSettings = await _serviceManagement.RequestAsync(new ApplicationUpdateSettingsQuery()).ConfigureAwait(false);
			lock (_lockAutoUpdateEnabled)
			{
				_setAutoUpdateOperation++;
				try
				{
					AutoUpdateEnabled = updateSettings.AutoUpdateEnabled;
				}
				finally
				{
					_setAutoUpdateOperation--;
				}
			}
		} catch (ServiceCommunicationException)
		{ }
	}

	#endregion
	#region Fields

	private readonly IServiceManagement _serviceManagement;
	private readonly ICommunicationInvalidatedActions _communicationInvalidatedActions;
	private readonly Valuable<Bool> _startMinimizedData;
	private readonly Valuable<Bool> _showNotificationsData;

	private readonly DisposableBag _disposables;
	private readonly object _lockRunOnWindowsLaunch;
	private readonly object _lockAutoUpdateEnabled;

	private bool _runOnWindowsLaunch;
	private int _setPropertyOperation = 0;
	private bool _startMinimized;
	private bool _showNotifications;
	private bool _autoUpdateEnabled;
	private int _setAutoUpdateOperation = 0;
	#endregion
}
