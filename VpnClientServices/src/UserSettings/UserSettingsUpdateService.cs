/*
 * Upgrades stored split-tunnel process settings once, while the settings version is below 1, by
 * replacing relative process entries with absolute executable paths. Initialization starts the
 * upgrade on a background task. The upgrade scans the excluded and routed lists for entries whose
 * Process is not rooted. Only if it finds one does it gather desktop and UWP applications
 * concurrently, then rewrites each relative entry by matching its Name. The version is set to 1
 * only after the lists are written, so a thrown exception leaves it below 1 and the upgrade runs
 * again on the next initialization.
 */
using Foundation.Common.Shell;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Foundation.Annotations;
using NLog;
using Vpn.Client.Auxiliary.Shell;
using Foundation.Common.Shell.Uwp;
using Vpn.Client.Infrastructure.Initialization;

namespace Vpn.Client.Services.UserSettings
{
    internal sealed class UserSettingsUpdateService : IInitializable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IUserSettingsServiceInternal _userSettingsService;

        public UserSettingsUpdateService(IUserSettingsServiceInternal userSettingsService)
        {
            _userSettingsService = Check.NotNull(userSettingsService, nameof(userSettingsService));
        }

        public void Initialize()
        {
            // The task is not awaited, so Initialize returns before the upgrade finishes and
            // callers cannot wait on it.
            Task.Run(UpdateAsync);
        }

        private async Task UpdateAsync()
        {
            // A value of 0 continues to the upgrade, while 1 or higher returns immediately.
            if (_userSettingsService.SettingsVersion.Value >= 1)
            {
                return;
            }

            await UpdateProcessSettingsAsync().ConfigureAwait(false);
        }

        private async Task UpdateProcessSettingsAsync()
        {
            try
            {
                // Path.IsPathRooted treats "app.exe" as relative and "C:\Apps\app.exe" as rooted;
                // application enumeration is skipped entirely when neither list holds a relative
                // entry.
                var hasRelativeExcluded = _userSettingsService.ExcludedProcessesList.Value.Any(p => !Path.IsPathRooted(p.Process));
                var hasRelativeRouted = _userSettingsService.RoutedProcessesList.Value.Any(p => !Path.IsPathRooted(p.Process));

                if (hasRelativeExcluded || hasRelativeRouted)
                {
                    var shellApps = await GetProcessListAsync().ConfigureAwait(false);

                    if (hasRelativeExcluded)
                    {
                        var excludedProcess = new List<ExcludedProcess>();
                        foreach (var excluded in _userSettingsService.ExcludedProcessesList.Value)
                        {
                            if (Path.IsPathRooted(excluded.Process))
                            {
                                excludedProcess.Add(excluded);
                                continue;
                            }

                            // Matching compares the stored Name with exact string equality, not
                            // the Process value, and takes the first application when several
                            // share a Name.
                            var matchedProcess = shellApps.FirstOrDefault(p => p.Name == excluded.Name);
                            if (matchedProcess != null)
                            {
                                // Only Process changes; Icon, Name and the flag are copied from
                                // the old entry.
                                excludedProcess.Add(new ExcludedProcess
                                {
                                    Icon = excluded.Icon,
                                    Name = excluded.Name,
                                    Process = matchedProcess.FilePath,
                                    Excluded = excluded.Excluded,
                                });
                            }
                            else
                            {
                                // An unmatched relative entry is kept, so this list never loses
                                // entries and keeps their original order.
                                excludedProcess.Add(excluded); //Add As is
                            }
                        }

                        // The whole rebuilt array is assigned back, replacing the stored list in
                        // one write.
                        _userSettingsService.ExcludedProcessesList.Value = excludedProcess.ToArray();
                    }

                    if (hasRelativeRouted)
                    {
                        var routedProcess = new List<RoutedProcess>();
                        foreach (var routed in _userSettingsService.RoutedProcessesList.Value)
                        {
                            if (Path.IsPathRooted(routed.Process))
                            {
                                routedProcess.Add(routed);
                                continue;
                            }

                            var matchedProcess = shellApps.FirstOrDefault(p => p.Name == routed.Name);
                            if (matchedProcess != null)
                            {
                                routedProcess.Add(new RoutedProcess
                                {
                                    Icon = routed.Icon,
                                    Name = routed.Name,
                                    Process = matchedProcess.FilePath,
                                    Routed = routed.Routed,
                                });
                            }
                            else
                            {
                                routedProcess.Add(routed); //Add As is
                            }
                        }

                        _userSettingsService.RoutedProcessesList.Value = routedProcess.ToArray();
                    }
                }

                // This runs even when no relative entries existed, so the version still advances
                // and later starts skip the scan.
                _userSettingsService.SettingsVersion.Value = 1;
            }
            catch (Exception ex)
            {
                // The exception is only logged; the version stays below 1, so the next
                // initialization retries.
                Logger.Error(ex, "Error upgrading process settings");
            }
        }

        private static async Task<IReadOnlyCollection<ShellApplication>> GetProcessListAsync()
        {
            var getShellApplicationTasks = new List<Task<IEnumerable<ShellApplication>>>
            {
                Task.Run(() => ShellHelper.EnumerateUserApplications(string.Empty)),
                Task.Run(GetUwpApplicationEntriesAsync)
            };

            var shellApps = new List<ShellApplication>();
            while (getShellApplicationTasks.Count > 0)
            {
                // WhenAny returns whichever source finishes first, so applications are appended in
                // completion order rather than a fixed order.
                var finishedTask = await Task.WhenAny(getShellApplicationTasks).ConfigureAwait(false);
                // A faulted task also counts as completed; reading Result then throws, and the
                // exception reaches the catch in UpdateProcessSettingsAsync.
                if (finishedTask.IsCompleted)
                {
                    shellApps.AddRange(finishedTask.Result);
                }

                // Removing the finished task shrinks the list, so the loop ends after both sources
                // are handled.
                getShellApplicationTasks.Remove(finishedTask);
            }

            return shellApps;
        }

        private static async Task<IEnumerable<ShellApplication>> GetUwpApplicationEntriesAsync()
        {
            var uwpAppList = new List<ShellApplication>();

            var uwpApps = UwpHelper.EnumerateUwpApplicationsAsync(true).ConfigureAwait(false);

            var uwpAppEnumerator = uwpApps.GetAsyncEnumerator();
            // The enumerator is disposed asynchronously when the block exits, even if
            // MoveNextAsync throws.
            await using (uwpAppEnumerator)
            {
                // The whole async sequence is read into a list so the caller gets an ordinary
                // enumerable.
                while (await uwpAppEnumerator.MoveNextAsync())
                {
                    var uwpApp = uwpAppEnumerator.Current;
                    uwpAppList.Add(uwpApp);
                }
            }

            return uwpAppList;
        }
    }
}
