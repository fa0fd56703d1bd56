using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Process;
using Foundation.Rpc.Client;
using Foundation.Sdk.Presentation.Dialogs;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Vpn;
using Microsoft.Extensions.Logging.Abstractions;
using Suite.Client.Account;
using Suite.Client.Av;
using Suite.Client.Av.Internal;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Dialogs;
using Suite.Client.Av.Presentation.ViewModels.Usb;
using Suite.Client.Av.Presentation.Workflows.Main;
using Suite.Client.Av.Presentation.Workflows.RecoverFiles;
using Suite.Client.Launchers;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Vpn.Connection;
using Suite.Client.Vpn.Locations;
using Suite.Client.Vpn.Presentation.ViewModels;
using Suite.Client.Vpn.Presentation.Workflows;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Callbacks;
using Suite.Common.Av.Communication.Commands;
using Suite.Common.Av.Communication.Queries;
using Suite.Common.Communication;
using Suite.Common.Communication.Callbacks;
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Common.Vpn.Communication.Commands;
using Suite.Common.Vpn.Communication.Queries;
using Program.Tests.Client;
using Xunit;

namespace Program.Tests.ClientPlugins
{
    /// <summary>
    /// The antivirus scan, the quarantine and the VPN connection, driven through their view
    /// models and workflows without a window, against the service's commands, queries and
    /// callbacks as the client's own proxies send and receive them.
    /// </summary>
    [Collection(RpcCollection.Name)]
    public sealed class ClientJobTests
    {
        /// <summary>
        /// The workflow is run before the page is built because the page takes the running
        /// workflow, and navigation to the scan host goes through the workflow's region.
        /// </summary>
        [Fact]
        public async Task ScanPageStartsQuickScanOnServiceAndHostsTheRunningScan()
        {
            using var service = new ServiceStandIn();
            var region = new RegionStandIn();
            using var scanControls = new ScanControls(service.Service, service.Callbacks);
            var settings = new ScanSettings(new MemoryDataContainer(), service.Service, new NoInvalidationActions());
            var workflow = new AntivirusWorkflow(region, new AuthStateStandIn(isPremium: true), scanControls, settings, new AntivirusStatusInfo(service.Callbacks), new CallingThreadScheduler());
            await workflow.RunAsync();

            var scanPage = new ScanTypeViewModel(settings, new NoDialogs(), workflow);
            // Setting Full first means the Quick assignment is a change from Full, so the command
            // sees Quick whatever value the page started with.
            scanPage.ScanType = OnDemandScanType.Full;
            scanPage.ScanType = OnDemandScanType.Quick;
            scanPage.RunScanCommand.Execute(null);

            // The navigation and the command are both produced by the command, so the test waits
            // for the navigation before reading the recorded command.
            await Wait.UntilAsync(() => region.Navigated.LastOrDefault() == typeof(IScanHostViewModel));
            var start = Assert.Single(service.ExecutedOf<StartScanCommand>());
            Assert.Equal(OnDemandScanType.Quick, start.ScanType);
            // A quick scan carries no explicit paths, and the UI reason marks it as started by the
            // user from the page.
            Assert.Empty(start.ScanPaths);
            Assert.Equal(AntivirusReason.UI, start.Reason);

            // The service's answer comes back as a callback and reaches the client's scan events.
            CompletedScanEventArgs completed = null;
            // The handler is attached before the callback is pushed, so the completion cannot be
            // raised before anyone listens.
            scanControls.Completed += (sender, e) => completed = e;
            // A completion callback with no threat list reaches the client as completed event
            // arguments with an empty threat collection.
            service.Push(new ScanCallback { Type = ScanCallbackType.Completed, ScanType = ScanType.Quick, Reason = AntivirusReason.UI });
            await Wait.UntilAsync(() => completed != null);
            Assert.Empty(completed.Threats);
        }

        /// <summary>
        /// Same wiring as the scan test but without premium, to show the workflow gates the whole
        /// feature on the subscription.
        /// </summary>
        [Fact]
        public async Task ScanIsNotOfferedWithoutPremiumSubscription()
        {
            using var service = new ServiceStandIn();
            var region = new RegionStandIn();
            using var scanControls = new ScanControls(service.Service, service.Callbacks);
            var settings = new ScanSettings(new MemoryDataContainer(), service.Service, new NoInvalidationActions());
            var workflow = new AntivirusWorkflow(region, new AuthStateStandIn(isPremium: false), scanControls, settings, new AntivirusStatusInfo(service.Callbacks), new CallingThreadScheduler());

            await workflow.RunAsync();

            // Running the workflow without premium ends it at once: it reaches Exited, navigates
            // nowhere and sends no scan command.
            Assert.Equal(WorkflowState.Exited, workflow.State);
            Assert.Empty(region.Navigated);
            Assert.Empty(service.ExecutedOf<StartScanCommand>());
        }

        [Fact]
        public async Task QuarantineListsTheServiceItemsAndDeleteAllEmptiesItOnTheService()
        {
            using var service = new ServiceStandIn(typeof(QuarantinedFile));
            var toasts = new ToastRecorder();
            using var quarantine = new Quarantine(NullLogger<Quarantine>.Instance, service.Service, service.Callbacks);
            var workflow = new AvRecoverFilesWorkflow(new RegionStandIn(), new AuthStateStandIn(isPremium: true), new AntivirusStatusInfo(service.Callbacks), new CallingThreadScheduler(), NullLogger<AvRecoverFilesWorkflow>.Instance);
            await workflow.RunAsync();
            var page = new QuarantineViewModel(quarantine, NewItemFactory(quarantine, toasts), toasts, workflow, new CallingThreadScheduler());
            // Initialize subscribes the page to the quarantine, so it must come before the first
            // callback is pushed.
            page.Initialize();

            // Two items are pushed; the page lists each, and the name it shows is the full path
            // the service sent.
            service.Push(new QuarantineChangedCallback { Items = new IQuarantinedItem[] { new QuarantinedFile(@"C:\Users\a\a.exe", 1), new QuarantinedFile(@"C:\Users\a\b.exe", 2) } });
            await Wait.UntilAsync(() => page.Quarantined.Count == 2);
            Assert.Contains(page.Quarantined, item => item.Name == @"C:\Users\a\b.exe");

            // The service answers the elevated command with the emptied list, over the client's
            // established channel.
            service.OnCommand = command => service.Push(new QuarantineChangedCallback { Items = new IQuarantinedItem[0] });
            // With OnCommand set, the destroy-all command is answered by an emptied list, so the
            // page's list drops to zero through the same callback path as any change.
            page.DeleteAllCommand.Execute(null);

            // Exactly one toast is expected for the delete-all, and it must carry text.
            await Wait.UntilAsync(() => toasts.Messages.Count == 1);
            Assert.False(string.IsNullOrEmpty(toasts.Messages[0]));
            Assert.Single(service.ExecutedOf<QuarantineDestroyAllCommand>());
            await Wait.UntilAsync(() => page.Quarantined.Count == 0);
        }

        [Fact]
        public async Task QuarantineDeleteAllShowsNothingWhenServiceIsUnreachable()
        {
            using var service = new ServiceStandIn();
            var toasts = new ToastRecorder();
            using var quarantine = new Quarantine(NullLogger<Quarantine>.Instance, service.Service, service.Callbacks);
            // The page is never initialized here; only its delete-all command is exercised.
            var page = new QuarantineViewModel(quarantine, NewItemFactory(quarantine, toasts), toasts, new AvRecoverFilesWorkflow(new RegionStandIn(), new AuthStateStandIn(isPremium: true), new AntivirusStatusInfo(service.Callbacks), new CallingThreadScheduler(), NullLogger<AvRecoverFilesWorkflow>.Instance), new CallingThreadScheduler());
            service.Stop();

            // The quarantine itself reports the failed removal as false rather than throwing.
            Assert.False(await quarantine.RemoveAllAsync());
            page.DeleteAllCommand.Execute(null);
            // There is no event to wait for when nothing should happen, so a short delay gives any
            // asynchronous toast a chance to appear before the checks.
            await Task.Delay(200);

            Assert.Empty(toasts.Messages);
            Assert.Empty(service.ExecutedOf<QuarantineDestroyAllCommand>());
        }

        /// <summary>
        /// The settings load fails on construction and shows one toast; the wait for it keeps that
        /// toast apart from anything the toggle causes.
        /// </summary>
        [Fact]
        public async Task UsbWhitelistToggleIsConfirmedAndSavedAfterTheSettingsFailedToLoad()
        {
            var toasts = new ToastRecorder();
            var dialogs = new ConfirmingDialogs();
            var usb = new UnreachableUsbSettings();
            var page = new UsbManagerViewModel(toasts, new NoFactory<IUsbConnectedDevicesViewModel>(), new NoDataAcceptor(), dialogs, usb);
            await Wait.UntilAsync(() => toasts.Messages.Count == 1);

            page.IsWhiteListOn = true;

            Assert.Equal(1, dialogs.Shown);
            Assert.True(page.IsWhiteListOn);
            await Wait.UntilAsync(() => usb.Saved.Count == 1);
            // The saved element carries the whitelist as 1, its on value in the settings sent to
            // the service.
            Assert.Equal(1, usb.Saved[0].UsbWhitelist);
        }

        [Fact]
        public async Task UsbAutoScanSaveThatCannotReachTheServiceShowsItsToast()
        {
            var toasts = new ToastRecorder();
            // Saves are still recorded but now fail as unreachable, so the auto-scan toggle's save
            // fails after being sent.
            var usb = new UnreachableUsbSettings { SavesReachTheService = false };
            var page = new UsbManagerViewModel(toasts, new NoFactory<IUsbConnectedDevicesViewModel>(), new NoDataAcceptor(), new ConfirmingDialogs(), usb);
            await Wait.UntilAsync(() => toasts.Messages.Count == 1);

            page.IsAutoOn = true;

            // Three toasts are expected in all: the load failure, the auto-scan failure second,
            // and one more after it, so the test waits for all three before reading the second.
            await Wait.UntilAsync(() => toasts.Messages.Count == 3);
            Assert.Equal(Suite.Client.Localization.Properties.Aura.Resources.Toast_FailedToEnableAutoUSBScan, toasts.Messages[1]);
        }

        [Fact]
        public async Task SignaturesCardShowsTheDateTheServiceReportsForTheSignatures()
        {
            using var service = new ServiceStandIn();
            using var info = new AntivirusInfo(service.Service, new NoInvalidationActions(), service.Callbacks);
            var updateInfo = new AntivirusUpdateInfo(service.Callbacks);
            var card = new SignaturesCardViewModel(info, updateInfo, new SignaturesUpdateService(service.Service));
            // Initialize subscribes the card before the engine info is pushed.
            card.Initialize();
            var updatedAt = new DateTimeOffset(2024, 5, 1, 12, 0, 0, TimeSpan.Zero);

            // An up-to-date engine with a known update time and no details is enough for the card
            // to take both its date and its outdated flag from the callback.
            service.Push(new AvEngineInfoCallback { IsUpToDate = true, UpdatedAt = updatedAt, Details = new EngineInfoDetailsItem[0] });

            await Wait.UntilAsync(() => card.UpdateDate == updatedAt);
            Assert.False(card.IsOutdated);
        }

        [Fact]
        public async Task ChoosingVpnLocationConnectsOnServiceAndFollowsItsConnectionState()
        {
            using var service = new ServiceStandIn();
            // Only the locations query is answered; any other query throws, so the test depends on
            // the page asking for nothing else.
            service.Answer = query => query is LocationsQuery
                ? new LocationsResponse { Locations = new[] { new VpnLocation("DE"), new VpnLocation("USNY") } }
                : throw new InvalidOperationException("Not answered by this test.");
            var locationsProvider = new LocationsProvider(service.Service, service.Callbacks);
            using var connection = new ConnectionService(service.Service, service.Communication, new ConnectionNotifyMediator(), new ConnectLocationResolver(locationsProvider), service.Callbacks);
            // The connection service is passed twice, filling both of the acceptor's connection
            // arguments with the one object.
            var workflow = new VpnWorkflow(new RegionStandIn(), new AuthStateStandIn(isPremium: true), new CallingThreadScheduler(), new VpnLocationDataAcceptor(connection, connection));
            await workflow.RunAsync();
            var page = new VpnLocationsViewModel(locationsProvider, workflow, connection);
            page.Initialize();
            // Initialize loads the locations through the answered query; both answered locations
            // must appear before one is chosen.
            await Wait.UntilAsync(() => page.Locations.Count == 2);

            // Choosing a location goes through the workflow's data acceptor, which ends in a
            // connect command on the service.
            page.Locations.Single(location => location.Code == "DE").ConnectCommand.Execute(null);

            await Wait.UntilAsync(() => service.ExecutedOf<VpnConnectCommand>().Any());
            var connect = service.ExecutedOf<VpnConnectCommand>().Single();
            Assert.Equal("DE", connect.Location);
            // The connect carries the chosen location code and a user trigger, as a user's choice
            // on the page.
            Assert.Equal(Reason.ReasonTrigger.User, connect.Reason.Trigger);

            // The callback's state is the service-side enum, written out in full because the
            // client has its own ConnectionState type with the same name.
            service.Push(new ConnectionStateCallback { ConnectionState = Suite.Common.Vpn.ConnectionState.Connected });
            // The client maps the pushed service state onto its own state before the page can
            // reflect it, so both are waited for in that order.
            await Wait.UntilAsync(() => connection.State == ConnectionState.Connected);
            await Wait.UntilAsync(() => page.IsConnected);
        }

        [Fact]
        public void VpnCardBlamesTheNetworkForAnExposedConnectionOnlyWhenTheNetworkIsInsecure()
        {
            using var service = new ServiceStandIn();
            var locationsProvider = new LocationsProvider(service.Service, service.Callbacks);
            using var connection = new ConnectionService(service.Service, service.Communication, new ConnectionNotifyMediator(), new ConnectLocationResolver(locationsProvider), service.Callbacks);
            var network = new NetworkStandIn();
            var card = new VpnDashboardCardViewModel(null, connection, connection, null, new NetworkDetailsViewModel(network), locationsProvider);

            // With no state pushed the connection is not protected, and an insecure network is
            // blamed for that.
            Assert.Equal("Unsafe due to network settings", card.ConnectionStatusDescription);
            network.IsSecure = true;
            Assert.Equal("Unsafe due to connection issues", card.ConnectionStatusDescription);
        }

        [Fact]
        public async Task OpeningUltraVpnEndsOnceTheCompanionAppExitsAfterFillingItsOutput()
        {
            var launcher = new UltraVpnLauncherService(new CompanionAppStandIn(), new AuthStateStandIn(isPremium: true), new DeviceHash());

            var start = launcher.StartUltraVpnAsync();

            // WhenAny returns the launch task only if it finishes within thirty seconds; otherwise
            // the delay wins and the assertion fails instead of the test hanging.
            Assert.Same(start, await Task.WhenAny(start, Task.Delay(TimeSpan.FromSeconds(30))));
            // Awaiting the finished launch surfaces any exception it ended with.
            await start;
        }

        private static QuarantineItemViewModelFactory NewItemFactory(IQuarantine quarantine, ToastRecorder toasts) =>
            new QuarantineItemViewModelFactory(quarantine, new NoFactory<IIgnoreThreatConfirmationDialogViewModel>(), new NoDialogService(), toasts, new NoThreatDetails());

        private sealed class ToastRecorder : IMessageToastService
        {
            public List<string> Messages { get; } = new List<string>();

            /// <summary>
            /// Show can be called from whichever thread the client uses, so each add is taken under
            /// the list's lock.
            /// </summary>
            public void Show(string message, bool isError, TrackingKey placement, bool showIcon = false)
            {
                lock (Messages)
                {
                    Messages.Add(message);
                }
            }
        }

        /// <summary>
        /// Every member throws, so any attempt to open a system dialog fails the test that causes
        /// it.
        /// </summary>
        private sealed class NoDialogs : ISystemDialogFactory
        {
            public IBrowseForFolderDialog CreateBrowseForFolder(string title, string initialDirectory, bool canCreateNewFolder) => throw new InvalidOperationException("No dialog is opened here.");

            public IOpenFileDialog CreateOpenFile(string title, string initialDirectory, string defaultFileName, string defaultExtension, IEnumerable<FileDialogFilter> filters, bool canMultiSelect) => throw new InvalidOperationException("No dialog is opened here.");

            public IOpenFileDialog CreateSystemOpenFileFolderDialog(string title) => throw new InvalidOperationException("No dialog is opened here.");

            public ISaveFileDialog CreateSaveFile(string title, string initialDirectory, string defaultFileName, string defaultExtension, IEnumerable<FileDialogFilter> filters) => throw new InvalidOperationException("No dialog is opened here.");
        }

        private sealed class NoDialogService : IDialogService
        {
            public bool ShowDialog<T>(T viewModel, CancellationToken cancellationToken = default) where T : class, IDialogViewModel => throw new InvalidOperationException("No dialog is opened here.");
        }

        private sealed class NoThreatDetails : ICustomThreatDetailsDialogPresenter
        {
            public bool ShowDialog(CustomThreatDetailsDialogParameters parameters) => throw new InvalidOperationException("No dialog is opened here.");
        }

        /// <summary>
        /// Starts, in the companion app's place, a program that writes more to its standard output
        /// than a pipe holds and then exits.
        /// </summary>
        private sealed class CompanionAppStandIn : IProcessManager
        {
            public IProcess Start(ProcessStartInfo startInfo)
            {
                // Only the program and its arguments are replaced; the rest of the start info, as
                // the launcher set it, is kept for the real start.
                startInfo.FileName = "/bin/sh";
                // head writes 200000 bytes from /dev/zero and exits.
                startInfo.Arguments = "-c \"head -c 200000 /dev/zero\"";
                // The process is started by the real process manager, so the launcher faces a real
                // process with real pipes.
                return new ProcessManager().Start(startInfo);
            }

            public IProcess GetProcessById(int processId, string caller) => throw new InvalidOperationException("No process is looked up here.");
        }

        private sealed class DeviceHash : IEliteDeviceHashService
        {
            public Task<string> GetDeviceHash() => Task.FromResult("device-hash");
        }

        private sealed class ConfirmingDialogs : IMessageDialogService
        {
            public int Shown { get; private set; }

            /// <summary>
            /// Each dialog is counted and answered with the default button, so any confirmation the
            /// view model asks for goes ahead.
            /// </summary>
            public bool ShowDialog(string title, string message, TrackingKey placement, CustomDialogButtonParameters defaultCommandParameters, CustomDialogButtonParameters cancelCommandParameters, bool showCancel, CancellationToken cancellationToken = default)
            {
                Shown++;
                return true;
            }

            /// <summary>
            /// Critical dialogs are counted and answered the same way as ordinary ones.
            /// </summary>
            public bool ShowCriticalDialog(string title, string message, TrackingKey placement, CustomDialogButtonParameters defaultCommandParameters, CustomDialogButtonParameters cancelCommandParameters, bool showCancel, CancellationToken cancellationToken = default) => ShowDialog(title, message, placement, defaultCommandParameters, cancelCommandParameters, showCancel, cancellationToken);
        }

        private sealed class NoDataAcceptor : IWorkflowDataAcceptor
        {
            public Task SubmitAsync<TData>(TData data) where TData : class => throw new InvalidOperationException("Nothing is submitted here.");

            public void Push<TData>(TData data) where TData : class => throw new InvalidOperationException("Nothing is pushed here.");
        }

        /// <summary>
        /// USB settings whose load finds the service unreachable; saves are recorded and succeed,
        /// or find the service unreachable too.
        /// </summary>
        private sealed class UnreachableUsbSettings : IUsbManager
        {
            public List<UsbSettingElements> Saved { get; } = new List<UsbSettingElements>();

            public bool SavesReachTheService { get; set; } = true;

            /// <summary>
            /// Loading always fails as unreachable, which is what makes the USB page show its first
            /// toast on construction.
            /// </summary>
            public Task<UsbManagerResponse> GetUsbSettingsAsync() => Task.FromException<UsbManagerResponse>(new ServiceUnavailableException("The service is not available."));

            public Task<bool> SaveUsbSettingsAsync(UsbSettingElements element)
            {
                // Saves may come from other threads, so they are recorded under the list's lock.
                lock (Saved)
                {
                    Saved.Add(element);
                }

                // Each save is recorded before its outcome is chosen, so a failing save is still
                // counted.
                return SavesReachTheService ? Task.FromResult(true) : Task.FromException<bool>(new ServiceUnavailableException("The service is not available."));
            }

            public Task<AttachedUSBResponse> GetAttachedUsbAsync() => throw new InvalidOperationException("Not asked here.");

            public Task<bool> SetUSBWhiteListAsync(USBElements element, string usbName) => throw new InvalidOperationException("Not asked here.");

            public Task<bool> DeleteUSBWhiteListDataAsync(ObservableCollection<USBElements> deleteUsb, int count) => throw new InvalidOperationException("Not asked here.");

            public Task<AttachedUSBResponse> GetWhitelistedUsbAsync() => throw new InvalidOperationException("Not asked here.");

            public Task<AttachedUSBDrivesCountResponse> GetUnfilteredAttachedUsbsCountAsync() => throw new InvalidOperationException("Not asked here.");
        }

        private sealed class NetworkStandIn : Foundation.Networking.IPrimaryNetworkInformation
        {
            public string Name => "Home";

            public bool IsSecure { get; set; }

            public bool IsWireless => true;

            public bool IsConnectedToNetwork => true;

            /// <summary>
            /// Subscribers are ignored; the card gets no notice when IsSecure changes.
            /// </summary>
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        }

        private sealed class NoFactory<T> : Foundation.Composition.Lifetimes.IFactory<T> where T : class
        {
            /// <summary>
            /// Nothing is created; any call throws and fails the test.
            /// </summary>
            public T Create(Foundation.Composition.Lifetimes.ILifetimeStrategy<T> lifetimeStrategy, params Foundation.Composition.Lifetimes.ExplicitDependency[] dependencies) => throw new InvalidOperationException("Nothing is created here.");
        }
    }
}
