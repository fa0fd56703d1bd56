/*
 * Decides whether an update wall may be shown, shows it, and records when it was shown. CanPresent
 * reads the last stored id and time to enforce a per-wall waiting interval, then checks the OS
 * version and architecture. Present navigates to the wall view, stores the new id and time, and
 * raises a system notification for each promotion notification. Initialize subscribes to
 * notification activation and Dispose unsubscribes, so the two must be paired. Activating one of
 * these notifications fetches walls again in the background and raises UpdateWallRequested with
 * the first version-matching wall, stripped of its notifications.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Promotions;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.SystemNotifications;
using NLog;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Update;

namespace Suite.Client.Presentation.Update;

/// <summary>
/// Представляет класс, реализующий логику работы презентера контента обновления.
/// </summary>
internal class UpdateWallPresenter : IContainerScopeService, IUpdateWallPresenter
{
    /// <summary>
    /// Представляет сущность для работы с логами.
    /// </summary>
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Представляет менеджер системных уведомлений.
    /// </summary>
    private readonly ISystemNotificationManager _notificationManager;

    /// <summary>
    /// Представляет сервис получения контента обновления.
    /// </summary>
    private readonly IUpdateWallService _updateWallService;

    /// <summary>
    /// Представляет сущность с данными обновления.
    /// </summary>
    private readonly IUpdateWallStorage _updateWallStorage;

    /// <summary>
    /// Представляет класс, реализующий логику работы презентера контента обновления.
    /// </summary>
    /// <param name="updateWallStorage">Интерфейс хранилища обоев обновления.</param>
    /// <param name="notificationManager">Менеджер системных уведомлений.</param>
    /// <param name="updateWallService">Сервис получения обоев обновления.</param>
    public UpdateWallPresenter(IUpdateWallStorage updateWallStorage, ISystemNotificationManager notificationManager, IUpdateWallService updateWallService)
    {
        Check.NotNull(updateWallStorage);
        Check.NotNull(notificationManager);
        Check.NotNull(updateWallService);
        _updateWallStorage = updateWallStorage;
        _notificationManager = notificationManager;
        _updateWallService = updateWallService;
    }

    /// <summary>
    /// Возникает при запросе анонса обновления.
    /// </summary>
    public event EventHandler<ValueEventArgs<UpdateWall>>? UpdateWallRequested;

    /// <inheritdoc />
    public void Initialize()
    {
        // The handler stays attached until Dispose; calling Initialize twice would attach it twice
        // and run each activation twice.
        _notificationManager.OnActivated += OnNotificationActivated;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        _notificationManager.OnActivated -= OnNotificationActivated;
    }

    /// <inheritdoc />
    public bool CanPresent(UpdateWall updateWall)
    {
        Check.NotNull(updateWall);
        // The waiting interval applies only when the wall has a non-blank id and a non-zero
        // interval; otherwise only the version check decides.
        if (!string.IsNullOrWhiteSpace(updateWall.Id)
            && updateWall.AbstinenceInterval != 0)
        {
            UpdateWallData data = _updateWallStorage.Read();
            // The id comparison ignores case; a different stored id means a new wall, which passes
            // regardless of when the previous one was shown.
            if (string.Equals(data.Id, updateWall.Id, StringComparison.OrdinalIgnoreCase))
            {
                // Example: an interval of 86400 gives one day; if the wall was shown 10 hours ago,
                // timeSpan is 10 hours, which is less than a day, so the method returns false.
                TimeSpan abstinenceSpan = TimeSpan.FromSeconds(updateWall.AbstinenceInterval);
                TimeSpan timeSpan = DateTimeOffset.Now - data.PresentedDate;
                if (timeSpan < abstinenceSpan)
                {
                    Logger.Trace($"Interval '{abstinenceSpan}' not exceeded yet, last time - {data.PresentedDate}, time passed - {timeSpan}");
                    return false;
                }
            }
        }

        if (!VersionMatched(updateWall))
        {
            return false;
        }

        Logger.Trace("Update wall can be presented");
        return true;
    }

    /// <inheritdoc />
    public void Present(IWorkflowNavigator workflowNavigator, UpdateWall updateWall)
    {
        workflowNavigator.Navigate<IUpdateWallViewModel>(ExplicitDependency.From(updateWall));

        // Walls without an id are never recorded, so CanPresent cannot hold them back by interval
        // later.
        if (updateWall.Id is not null)
        {
            UpdateWallData data = new(updateWall.Id, DateTimeOffset.Now);
            Logger.Trace($"Writing statistics data with Id '{data.Id}' at '{data.PresentedDate}'");
            _updateWallStorage.Write(data);
        }

        if (updateWall.Content.Notifications is not null)
        {
            foreach (PromotionNotification notification in updateWall.Content.Notifications)
            {
                // Each notification carries the "Promotion" argument with the same value that
                // OnNotificationActivated compares ordinally to recognise activations of these
                // notifications.
                SystemNotificationHelper.Show(_notificationManager
                    .CreateNotificationBuilder()
                    .SetKey("3348CD2F-5B54-4191-931F-EC5ACC4839B7")
                    .AddText(notification.Title)
                    .AddText(notification.Subtitle)
                    .AddArgument("Promotion", "2793EC1A-F9B8-4A1F-975C-64E08E228BC0"));
            }
        }
    }

    /// <summary>
    /// Возможно ли показать обновление с подходящей архитектурой и версией ОС.
    /// </summary>
    /// <param name="e">Обновление.</param>
    /// <returns>Результат проверки.</returns>
    private static bool VersionMatched(UpdateWall e)
    {
        // Bounds are compared by System.Version ordering and a null bound is skipped; for example,
        // a minimum of 10.0.19041 against a running 10.0.17763 returns false.
        var version = Environment.OSVersion.Version;
        if (e.MinWindowsVersion is not null
            && version < e.MinWindowsVersion)
        {
            Logger.Trace($"Update requires minimal Windows version: {e.MinWindowsVersion}, but found '{version}'");
            return false;
        }

        if (e.MaxWindowsVersion is not null
            && version > e.MaxWindowsVersion)
        {
            Logger.Trace($"Update requires maximum Windows version: {e.MaxWindowsVersion}, but found '{version}'");
            return false;
        }

        if (!string.IsNullOrWhiteSpace(e.Architecture))
        {
            // Architecture is a semicolon-separated list matched exactly and case-sensitively, so
            // an entry with surrounding spaces will not match.
            string[] array = e.Architecture!.Split(';');
            string currentArchitecture = Environment.Is64BitOperatingSystem ? ArchitectureKeys.Win64 : ArchitectureKeys.Win32;
            if (!array.Contains(currentArchitecture))
            {
                Logger.Trace($"Update requires one of such architectures: '{currentArchitecture}', but found '{string.Join(", ", array)}'");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Выполняет обработку нажатия на системное уведомление.
    /// </summary>
    /// <param name="sender">Отправитель.</param>
    /// <param name="e">Аргументы события.</param>
    private void OnNotificationActivated(object? sender, SystemNotificationActivatedEventArgs e)
    {
        // When no "Promotion" key is present, FirstOrDefault yields the default pair, which the
        // following comparison with default rejects.
        var argument = e.Argument.FirstOrDefault(p => p.Key.Equals("Promotion", StringComparison.Ordinal));
        if (!argument.Equals(default)
            && string.Equals(argument.Value, "2793EC1A-F9B8-4A1F-975C-64E08E228BC0", StringComparison.Ordinal))
        {
            // The fetch runs on the thread pool without being awaited, so the notification handler
            // returns immediately.
            _ = Task.Run(OnPromotionActivatedAsync);
        }
    }

    /// <summary>
    /// Выполняет обработку нажатия на анонс обновления.
    /// </summary>
    private async Task OnPromotionActivatedAsync()
    {
        var content = await _updateWallService.TryGetUpdateWallAsync().ConfigureAwait(false);
        // Only the version and architecture check is applied here; the waiting interval from
        // CanPresent is not.
        var update = content.FirstOrDefault(p => VersionMatched(p));
        if (update is not null)
        {
            // The with-expressions copy the record and replace the notification list with an empty
            // one, so presenting the requested wall does not raise the same notifications again.
            UpdateWall wall = update with
            {
                Content = update.Content with
                {
                    Notifications = Array.Empty<PromotionNotification>()
                }
            };
            UpdateWallRequested?.SafeInvoke(this, new ValueEventArgs<UpdateWall>(wall));
        }
    }
}
