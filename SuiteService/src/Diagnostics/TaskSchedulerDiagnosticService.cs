using System;
using System.Linq;
using Foundation.Composition;
using Foundation.Annotations;
using System.Threading;
using Microsoft.Extensions.Logging;
using Foundation.Common.Threading;

namespace Suite.Service.Diagnostics
{
  /// <summary>
  /// Сервис, периодически записывающий в журнал количество задач в планировщиках.
  /// </summary>
  internal class TaskSchedulerDiagnosticService : IContainerScopeService, IDisposable
  {
    /// <summary>
    /// Each pass logs every scheduler and then sleeps for this interval, so Dispose may wait up to
    /// about one interval.
    /// </summary>
    private static readonly TimeSpan Interval = TimeSpan.FromSeconds(1);
    private readonly ILogger Logger;
    private readonly Thread OnBoardLogger;
    private readonly CancellationTokenSource Shutdown;
    private bool isDisposed;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="logger">Сервис журналирования.</param>
    /// <exception cref="ArgumentNullException">Параметр <paramref name="logger"/> имеет значение <see langword="null" />.</exception>
    public TaskSchedulerDiagnosticService(ILogger<TaskSchedulerDiagnosticService> logger)
    {
      Check.NotNull(logger, "logger");

      Shutdown = new();
      Logger = logger;
      // The thread is created here but runs only after Initialize starts it.
      OnBoardLogger = new Thread(MainLogic);
    }

    /// <summary>
    /// Инициализация сервиса.
    /// </summary>
    public void Initialize()
    {
      OnBoardLogger.Start();
    }

    /// <summary>
    /// Освобождает неуправляемые и управляемые ресурсы, используемые сервисом.
    /// </summary>
    public void Dispose()
    {
      if (isDisposed)
      {
        return;
      }

      isDisposed = true;

      // The steps must stay in this order. Cancel first so the loop sees the request, then Join,
      // and only then dispose the source whose Token the loop reads.
      Shutdown.Cancel();
      OnBoardLogger.Join();
      Shutdown.Dispose();
    }

    private void MainLogic(object o)
    {
      // Cancellation is checked once per pass, not during the sleep.
      while(!Shutdown.Token.IsCancellationRequested)
      {
        foreach(var scheduler in TaskSchedulerExtensions.GetTaskSchedulersForDebugger())
        {
          var tasks = scheduler.GetScheduledTasksForDebugger();
          // Each pass writes one debug entry per scheduler, holding its type name and the number
          // of tasks it currently holds.
          Logger.LogDebug("{UIScheduler}: {TaskCount}", scheduler.GetType().Name, tasks.Length);
        }
        Thread.Sleep(Interval);
      }
    }
  }
}
