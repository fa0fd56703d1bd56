using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Update.Runner;
using Newtonsoft.Json;
using NLog;

namespace Foundation.Update
{
    /// <summary>
    /// Reads the update manifest at the address of the <c>UpdateManifestUrl</c> setting when the
    /// service starts and every four hours, downloads a newer version's installer, checks its
    /// SHA-256, and installs it quietly: on its own when every <see cref="IAutoUpdateGuard"/> allows
    /// (or the update is critical), on the user's request otherwise, and in both cases only while
    /// every <see cref="IUpdateRunnerGuard"/> allows; a postponed install is tried again when an
    /// <see cref="IUpdateRunnerTrigger"/> fires. Without the setting no update is ever offered.
    /// </summary>
    public sealed class Updater : IUpdater, IDisposable
    {
        /// <summary>
        /// A missing or blank value makes every check end in None without any request.
        /// </summary>
        public const string ManifestUrlSettingName = "UpdateManifestUrl";

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The first check runs 30 seconds after construction, then every 4 hours. A tick during a
        /// running check waits on _sync.
        /// </summary>
        private static readonly TimeSpan FirstCheckDelay = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan CheckPeriod = TimeSpan.FromHours(4);

        private readonly IAutoUpdateGuard[] _autoUpdateGuards;
        private readonly IUpdateRunnerGuard[] _runnerGuards;
        private readonly IUpdateRunnerTrigger[] _runnerTriggers;
        private readonly IUpdateNotificator _notificator;
        /// <summary>
        /// Checks, user installs and trigger retries all take this lock, so only one changes _state
        /// and _pending at a time.
        /// </summary>
        private readonly SemaphoreSlim _sync = new SemaphoreSlim(1, 1);
        private readonly HttpClient _httpClient = new HttpClient();
        private readonly System.Threading.Timer _timer;
        private UpdateState _state = UpdateState.Unknown;
        private PendingUpdate? _pending;

        public Updater(
            IEnumerable<IAutoUpdateGuard> autoUpdateGuards,
            IEnumerable<IUpdateRunnerGuard> runnerGuards,
            IEnumerable<IUpdateRunnerTrigger> runnerTriggers,
            IUpdateNotificator notificator)
        {
            _autoUpdateGuards = Check.NotNull(autoUpdateGuards, nameof(autoUpdateGuards)).ToArray();
            _runnerGuards = Check.NotNull(runnerGuards, nameof(runnerGuards)).ToArray();
            _runnerTriggers = Check.NotNull(runnerTriggers, nameof(runnerTriggers)).ToArray();
            _notificator = Check.NotNull(notificator, nameof(notificator));

            foreach (var trigger in _runnerTriggers)
            {
                trigger.UpdateTriggered += HandleUpdateTriggered;
            }

            // The task is discarded; CheckAsync handles its expected exceptions itself.
            _timer = new System.Threading.Timer(_ => _ = CheckAsync(), null, FirstCheckDelay, CheckPeriod);
        }

        public event EventHandler? UpdateChanged;

        public event EventHandler<UpdateFailEventArgs>? UpdateFailed;

        public UpdateState UpdateState => _state;

        public UpdateDetails? UpdateDetails => _pending?.Details;

        public async Task<bool> StartUpdateInstall(CancellationToken cancellationToken)
        {
            // Taken before the try, so a cancelled wait never releases a lock it did not get.
            await _sync.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (_pending == null)
                {
                    // No update to install: the user's request is reported as Revoked.
                    UpdateFailed?.Invoke(this, new UpdateFailEventArgs(UpdateInvocationType.User, UpdateFail.Revoked));
                    return false;
                }

                // A user install skips the auto-update guards but still needs every runner guard.
                // A refusal leaves it Postponed for a trigger.
                if (!RunnerAllowed())
                {
                    SetState(UpdateState.Postponed, _pending);
                    return false;
                }

                return await InstallAsync(_pending, UpdateInvocationType.User, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                _sync.Release();
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
            foreach (var trigger in _runnerTriggers)
            {
                trigger.UpdateTriggered -= HandleUpdateTriggered;
            }

            _httpClient.Dispose();
        }

        private async Task CheckAsync()
        {
            await _sync.WaitAsync().ConfigureAwait(false);
            try
            {
                var manifestUrl = ConfigurationManager.AppSettings[ManifestUrlSettingName];
                if (string.IsNullOrWhiteSpace(manifestUrl))
                {
                    SetState(UpdateState.None, null);
                    return;
                }

                var manifest = JsonConvert.DeserializeObject<Manifest>(await _httpClient.GetStringAsync(manifestUrl).ConfigureAwait(false));
                var current = GetCurrentVersion();
                // Only a strictly newer version counts. For example, offered 1.2.0 with current
                // 1.2.0 gives None, which also drops any pending update.
                if (manifest == null || !SemanticVersion.TryParse(manifest.Version, out var offered) || offered.CompareTo(current) <= 0)
                {
                    SetState(UpdateState.None, null);
                    return;
                }

                // Already downloaded: skip the download and only retry the install.
                if (_pending != null && _pending.Details.Version.Equals(offered))
                {
                    await TryAutoInstallAsync().ConfigureAwait(false);
                    return;
                }

                var details = UpdateDetails.Create(offered, manifest.Message, manifest.Critical);
                // Downloading does not replace _pending (see SetState). The new details are stored
                // only once the installer is on disk.
                SetState(UpdateState.Downloading, new PendingUpdate(details, string.Empty));
                var installerPath = await DownloadAsync(manifest, offered).ConfigureAwait(false);
                // Set without an event; TryAutoInstallAsync then raises the next state change.
                _pending = new PendingUpdate(details, installerPath);
                await TryAutoInstallAsync().ConfigureAwait(false);
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is JsonException || e is UpdateException || e is UriFormatException || e is TaskCanceledException)
            {
                // A failed check drops the pending update and reports a silent failure; the next
                // tick starts over.
                Logger.Error(e, "The update check failed");
                SetState(UpdateState.None, null);
                UpdateFailed?.Invoke(this, new UpdateFailEventArgs(UpdateInvocationType.SilentAutomatic, UpdateFail.Exception));
            }
            finally
            {
                _sync.Release();
            }
        }

        private async Task<string> DownloadAsync(Manifest manifest, SemanticVersion version)
        {
            if (string.IsNullOrWhiteSpace(manifest.Installer))
            {
                throw new UpdateException("The update manifest names no installer.");
            }

            // One folder per version. For example, an installer at ".../setup.exe" for 1.2.0 lands
            // in Foundation.Update\1.2.0\setup.exe under the temp path.
            var folder = Path.Combine(Path.GetTempPath(), "Foundation.Update", version.ToString());
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, Path.GetFileName(new Uri(manifest.Installer).LocalPath));
            // The whole installer is held in memory, so the hash is checked before anything is
            // written.
            var bytes = await _httpClient.GetByteArrayAsync(manifest.Installer).ConfigureAwait(false);

            // Compared only when the manifest gives a hash. Case is ignored because BitConverter
            // yields upper-case hex.
            if (!string.IsNullOrWhiteSpace(manifest.Sha256))
            {
                using var sha256 = SHA256.Create();
                // "AB-01-…" without dashes gives 64 hex digits.
                var hash = BitConverter.ToString(sha256.ComputeHash(bytes)).Replace("-", string.Empty);
                if (!string.Equals(hash, manifest.Sha256, StringComparison.OrdinalIgnoreCase))
                {
                    throw new UpdateException($"The installer of {version} does not match its SHA-256.");
                }
            }

            // Overwrites an earlier download of the same version.
            File.WriteAllBytes(path, bytes);
            return path;
        }

        private async Task TryAutoInstallAsync()
        {
            var pending = _pending;
            if (pending == null)
            {
                return;
            }

            var info = new UpdateInfo(pending);
            // Critical updates bypass the auto-update guards; otherwise All stops at the first
            // refusal.
            if (!pending.Details.IsCritical && !_autoUpdateGuards.All(g => g.GetAutoUpdateAllowed(info)))
            {
                SetState(UpdateState.Available, pending);
                return;
            }

            if (!RunnerAllowed())
            {
                SetState(UpdateState.Postponed, pending);
                return;
            }

            // No caller token, so an automatic install cannot be cancelled.
            await InstallAsync(pending, UpdateInvocationType.SilentAutomatic, CancellationToken.None).ConfigureAwait(false);
        }

        private async Task<bool> InstallAsync(PendingUpdate pending, UpdateInvocationType invocationType, CancellationToken cancellationToken)
        {
            SetState(UpdateState.Installing, pending);
            try
            {
                // Prepared before the installer replaces the application's files. A null path only
                // skips the notification; the install goes ahead.
                var notifier = _notificator.CreateNotifier();
                if (notifier != null)
                {
                    using var notification = Process.Start(notifier);
                }

                // Started directly, not through the shell, with the quiet and no-restart switches.
                using var installer = Process.Start(new ProcessStartInfo(pending.InstallerPath, "/quiet /norestart") { UseShellExecute = false })
                    ?? throw new UpdateException("The installer did not start.");
                // WaitForExit blocks, so it runs on the thread pool while _sync stays held.
                await Task.Run(() => installer.WaitForExit(), cancellationToken).ConfigureAwait(false);

                // 3010: installed, a restart completes it.
                if (installer.ExitCode == 0 || installer.ExitCode == 3010)
                {
                    // Success clears the update, so UpdateDetails becomes null.
                    _pending = null;
                    SetState(UpdateState.None, null);
                    return true;
                }

                // Any other exit code falls through to the failure path below.
                Logger.Error("The installer of {0} exited with {1}", pending.Details.Version, installer.ExitCode);
            }
            catch (Exception e) when (e is System.ComponentModel.Win32Exception || e is IOException || e is UpdateException || e is InvalidOperationException)
            {
                Logger.Error(e, "The update {0} could not be installed", pending.Details.Version);
            }
            finally
            {
                // Runs after every attempt, so the notifier is stopped and removed whether or not
                // the install worked.
                _notificator.CleanNotifier();
            }

            // The update stays Available, so the user or a later check can try again.
            SetState(UpdateState.Available, pending);
            UpdateFailed?.Invoke(this, new UpdateFailEventArgs(invocationType, UpdateFail.Exception));
            return false;
        }

        private bool RunnerAllowed()
        {
            // Stops at the first refusal and logs its reason. With no guards, installing is always
            // allowed.
            foreach (var guard in _runnerGuards)
            {
                if (!guard.GetUpdateAllowed(out var reason))
                {
                    Logger.Info("The update waits: {0}", reason);
                    return false;
                }
            }

            return true;
        }

        private void SetState(UpdateState state, PendingUpdate? pending)
        {
            // Same state with the same details object raises nothing.
            var changed = _state != state || !ReferenceEquals(_pending?.Details, pending?.Details);
            _state = state;
            // Downloading never replaces the held update, so _pending never keeps the empty
            // installer path passed with it.
            if (pending == null || state != UpdateState.Downloading)
            {
                _pending = pending;
            }

            if (changed)
            {
                UpdateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private async void HandleUpdateTriggered(object? sender, EventArgs e)
        {
            // async void, so the raiser does not wait for it. It takes the lock like the other
            // entry points.
            await _sync.WaitAsync().ConfigureAwait(false);
            try
            {
                // Only a postponed update is retried; an Available one waits for the user or the
                // next check.
                if (_state == UpdateState.Postponed)
                {
                    await TryAutoInstallAsync().ConfigureAwait(false);
                }
            }
            finally
            {
                _sync.Release();
            }
        }

        private static SemanticVersion GetCurrentVersion()
        {
            // Uses this library when there is no entry assembly. A missing version counts as 0.0.0
            // and a missing build part as 0.
            var version = (Assembly.GetEntryAssembly() ?? typeof(Updater).Assembly).GetName().Version ?? new Version(0, 0);
            return new SemanticVersion(version.Major, version.Minor, Math.Max(version.Build, 0));
        }

        /// <summary>
        /// The offered update and its installer; the path is empty only in the Downloading
        /// announcement.
        /// </summary>
        private sealed class PendingUpdate
        {
            public PendingUpdate(UpdateDetails details, string installerPath)
            {
                Details = details;
                InstallerPath = installerPath;
            }

            public UpdateDetails Details { get; }

            public string InstallerPath { get; }
        }

        /// <summary>
        /// A read-only view for the auto-update guards.
        /// </summary>
        private sealed class UpdateInfo : IUpdateInfo
        {
            private readonly PendingUpdate _pending;

            public UpdateInfo(PendingUpdate pending) => _pending = pending;

            public UpdateDetails Details => _pending.Details;

            public string InstallerPath => _pending.InstallerPath;
        }

        /// <summary>
        /// A missing "critical" reads as false; a missing "sha256" skips the hash check.
        /// </summary>
        private sealed class Manifest
        {
            [JsonProperty("version")]
            public string? Version { get; set; }

            [JsonProperty("message")]
            public string? Message { get; set; }

            [JsonProperty("critical")]
            public bool Critical { get; set; }

            [JsonProperty("installer")]
            public string? Installer { get; set; }

            [JsonProperty("sha256")]
            public string? Sha256 { get; set; }
        }
    }
}
