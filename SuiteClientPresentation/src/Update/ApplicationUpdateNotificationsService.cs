/*
 * Keeps the operating system's new-version notification in step with the application update state,
 * and acts on what the user clicks in it. Initialize subscribes to the update object's property
 * changes and to notification activation, and Dispose removes both handlers. When Details changes,
 * the notification is either removed or rebuilt under a fixed key. The argument keys set on the
 * notification ("Button", "CustomButton", "Reason") are exactly what the activation handler
 * matches on, so the builder and the handler must change together. A click either opens the update
 * dialog through the UI thread scheduler or starts the install.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.SystemNotifications;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.Window;
using Foundation.Update;
using Suite.Client.Presentation.Properties;
using Suite.Client.Settings;
using Suite.Client.Update;

namespace Suite.Client.Presentation.Update
{
	sealed class ApplicationUpdateNotificationsService : IContainerScopeService
	{
		readonly ISystemNotificationManager mNotificationManager;
		readonly IApplicationUpdate mApplicationUpdate;
		readonly IApplicationUpdateDialogService mApplicationUpdateDialogService;
		readonly IUIThreadScheduler mDispatcherScheduler;
		readonly IMainWindowControls mWindowManager;
		readonly IGeneralSettings mGeneralSettings;

		public ApplicationUpdateNotificationsService(ISystemNotificationManager notificationManager, IApplicationUpdate applicationUpdate,
			IApplicationUpdateDialogService applicationUpdateDialogService, IUIThreadScheduler dispatcherScheduler, IMainWindowControls mainWindowControls, IGeneralSettings generalSettings)
		{
			mNotificationManager = notificationManager.NotNull(nameof(notificationManager));
			mApplicationUpdate = applicationUpdate.NotNull(nameof(applicationUpdate));
			mApplicationUpdateDialogService = applicationUpdateDialogService.NotNull(nameof(applicationUpdateDialogService));
			mDispatcherScheduler = dispatcherScheduler.NotNull(nameof(dispatcherScheduler));
			mWindowManager = mainWindowControls.NotNull(nameof(mainWindowControls));
			mGeneralSettings = generalSettings.NotNull(nameof(generalSettings));
		}

		public void Initialize()
		{
			// The cast throws InvalidCastException if the update implementation does not implement
			// INotifyPropertyChanged.
			mNotificationManager.OnActivated += NotificationManager_OnActivatedHandler;
			((INotifyPropertyChanged)mApplicationUpdate).PropertyChanged += ApplicationUpdate_PropertyChangedHandler;
			// The change handler only reacts to later changes, so with no details at startup any
			// notification already shown under the key is removed here.
			if (mApplicationUpdate.Details is null)
			{
				mNotificationManager.RemoveNotification(Resources.NewVersionAvailableNotificationKey);
			}
		}

		public void Dispose()
		{
			mNotificationManager.OnActivated -= NotificationManager_OnActivatedHandler;
			((INotifyPropertyChanged)mApplicationUpdate).PropertyChanged -= ApplicationUpdate_PropertyChangedHandler;
		}

		void NotificationManager_OnActivatedHandler(object sender, SystemNotificationActivatedEventArgs e)
		{
			// FirstOrDefault returns a default pair (null key and value) when a key is absent, and
			// the checks below compare against that default.
			var reasonArg = e.Argument.FirstOrDefault(p => p.Key.Equals("Reason", StringComparison.Ordinal));
			var buttonArg = e.Argument.FirstOrDefault(p => p.Key.Equals("Button", StringComparison.Ordinal));

			// A body click and the "More information" button carry only the "Button" argument; the
			// Install button also carries "Reason", so an absent Reason is what separates them from
			// that button.
			if (reasonArg.Equals(default(KeyValuePair<string, string>)) && !buttonArg.Equals(default(KeyValuePair<string, string>))
			                                                            && string.Equals(buttonArg.Value, "NewVersionAvailable", StringComparison.Ordinal))
			{
				// Handeled marks the activation as consumed, and the return keeps the install
				// branch below from also running.
				mDispatcherScheduler.Invoke(ShowApplicationUpdateDialog);
				e.Handeled = true;
				return;
			}

			// Any argument keyed "CustomButton" starts the install, whatever its value; the
			// Install button sets it to null.
			if (!default(KeyValuePair<string, string>).Equals(e.Argument.FirstOrDefault(p => p.Key.Equals("CustomButton", StringComparison.Ordinal))))
			{
				mApplicationUpdate.Install();
				e.Handeled = true;
			}
		}

		void ApplicationUpdate_PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
		{
			// Changes to other properties are ignored.
			if (e.PropertyName == "Details")
			{
				if (mApplicationUpdate.Details is null)
				{
					mNotificationManager.RemoveNotification(Resources.NewVersionAvailableNotificationKey);
					return;
				}

				// The notification is skipped only when the update is critical and auto-update is
				// on. A critical update with auto-update off, or any non-critical update, shows
				// it.
				if (!mApplicationUpdate.Details.IsCritical || !mGeneralSettings.AutoUpdateEnabled)
				{
					// The same key as RemoveNotification is used, so a later cleared Details
					// removes this notification.
					var builder = mNotificationManager.CreateNotificationBuilder().SetKey(Resources.NewVersionAvailableNotificationKey)
														.AddText(Resources.ApplicationUpdateNotificationTitle)
														.AddText(Resources.NewVersionRequireRestartInstructions)
														.AddArgument("Button", "NewVersionAvailable")
														.AddButton(Resources.ApplicationUpdateMoreInformation,
															new Dictionary<string, string> { { "Button", "NewVersionAvailable" } });

					// The Install button is given as a custom input button and carries the
					// arguments that start the install.
					SystemNotificationHelper.Show(builder.AddButton(Resources.Install, new Dictionary<string, string> { { "CustomButton", null }, { "Reason", null } },
						new SystemNotificationButtonSettings { ButtonType = SystemNotificationButtonType.CustomInputButton }));
				}
			}
		}


		/// <summary>
		/// Brings the main window forward before opening the update dialog.
		/// </summary>
		void ShowApplicationUpdateDialog()
		{
			mWindowManager.ShowAndActivate();
			mApplicationUpdateDialogService.ShowDialog();
		}
	}
}
