/*
 * Wraps an asynchronous delegate as a presentation command that reports itself as busy while its
 * task runs. Execute raises Executing, sets IsBusy, awaits the task and, in a finally block,
 * clears IsBusy and raises Executed. Each change of IsBusy that SetProperty reports raises
 * CanExecuteChanged, and CanExecute answers false while busy, so bound controls can disable
 * themselves for the duration of the task. Subscriptions to all three events are kept with
 * lock-free compare-and-swap loops.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;

namespace Foundation.Sdk.Presentation.ViewModels.Commands
{
  public sealed class AsyncCommand: NotifyPropertyChanged,
    IAsyncPresentationCommand
  {
    /// <summary>
    /// Produces the task for one run; the command stays busy until that task completes or faults.
    /// </summary>
    private readonly Func<object, Task> ExecuteAction;
    /// <summary>
    /// Optional predicate; when null, CanExecute is true whenever the command is not busy.
    /// </summary>
    private readonly Func<object, bool> CanExecuteFunc;

    private bool FIsBusy;

    private EventHandler? FCanExecuteChanged;
    private EventHandler<ValueEventArgs<object>>? FExecuting;
    private EventHandler<ValueEventArgs<object>>? FExecuted;

    public AsyncCommand(Func<object, Task> taskFactory,
      Func<object, bool>? canExecuteFunc = null)
    {
      Check.NotNull(taskFactory,
        nameof(taskFactory));

      ExecuteAction = taskFactory;
      CanExecuteFunc = canExecuteFunc;
    }

    /// <summary>
    /// For work and a predicate that take no command parameter.
    /// </summary>
    public AsyncCommand(Func<Task> taskFactory,
      Func<bool>? canExecuteFunc = null)
      : this(_ => taskFactory(),
        canExecuteFunc == null ? null : _ => canExecuteFunc())
    {
      // The lambda passed to the chained constructor is never null, so its check always passes;
      // this check, which runs after it, is the one that rejects a null taskFactory.
      Check.NotNull(taskFactory,
        nameof(taskFactory));
    }

    /// <inheritdoc />
    public event EventHandler CanExecuteChanged
    {
      add
      {
        EventHandler oldHandler;
        EventHandler? newHandler;
        var original = FCanExecuteChanged;

        do
        {
          oldHandler = original;
          newHandler = (EventHandler) Delegate.Combine(oldHandler,
            value);
          // Publishes the combined list only if the field still holds the list it was built from;
          // otherwise CompareExchange returns the newer list and the loop rebuilds on it, so
          // concurrent subscriptions are not lost.
          original = System.Threading.Interlocked.CompareExchange(ref FCanExecuteChanged,
            newHandler,
            oldHandler);
        } while (original != oldHandler);
      }
      remove
      {
        EventHandler oldHandler;
        EventHandler? newHandler;
        var original = FCanExecuteChanged;

        do
        {
          oldHandler = original;
          // Removing a handler that is not subscribed leaves the list unchanged; removing the last
          // one leaves the field null.
          newHandler = (EventHandler) Delegate.Remove(oldHandler,
            value);
          original = System.Threading.Interlocked.CompareExchange(ref FCanExecuteChanged,
            newHandler,
            oldHandler);
        } while (original != oldHandler);
      }
    }

    /// <inheritdoc />
    public event EventHandler<ValueEventArgs<object>>? Executing
    {
      add
      {
        EventHandler<ValueEventArgs<object>> oldHandler;
        EventHandler<ValueEventArgs<object>>? newHandler;
        var original = FExecuting;

        do
        {
          oldHandler = original;
          newHandler = (EventHandler<ValueEventArgs<object>>) Delegate.Combine(oldHandler,
            value);
          original = System.Threading.Interlocked.CompareExchange(ref FExecuting,
            newHandler,
            oldHandler);
        } while (original != oldHandler);
      }
      remove
      {
        EventHandler<ValueEventArgs<object>> oldHandler;
        EventHandler<ValueEventArgs<object>>? newHandler;
        var original = FExecuting;

        do
        {
          oldHandler = original;
          newHandler = (EventHandler<ValueEventArgs<object>>) Delegate.Remove(oldHandler,
            value);
          original = System.Threading.Interlocked.CompareExchange(ref FExecuting,
            newHandler,
            oldHandler);
        } while (original != oldHandler);
      }
    }

    /// <inheritdoc />
    public event EventHandler<ValueEventArgs<object>>? Executed
    {
      add
      {
        EventHandler<ValueEventArgs<object>> oldHandler;
        EventHandler<ValueEventArgs<object>>? newHandler;
        var original = FExecuted;

        do
        {
          oldHandler = original;
          newHandler = (EventHandler<ValueEventArgs<object>>) Delegate.Combine(oldHandler,
            value);
          original = System.Threading.Interlocked.CompareExchange(ref FExecuted,
            newHandler,
            oldHandler);
        } while (original != oldHandler);
      }
      remove
      {
        EventHandler<ValueEventArgs<object>> oldHandler;
        EventHandler<ValueEventArgs<object>>? newHandler;
        var original = FExecuted;

        do
        {
          oldHandler = original;
          newHandler = (EventHandler<ValueEventArgs<object>>) Delegate.Remove(oldHandler,
            value);
          original = System.Threading.Interlocked.CompareExchange(ref FExecuted,
            newHandler,
            oldHandler);
        } while (original != oldHandler);
      }
    }

    public bool IsBusy
    {
      get => FIsBusy;
      private set
      {
        // CanExecuteChanged follows only when SetProperty returns true, prompting listeners to
        // query CanExecute again, which then sees the new busy state.
        if (SetProperty(ref FIsBusy,
          value))
        {
          NotifyCanExecuteChanged();
        }
      }
    }

    public void NotifyCanExecuteChanged()
    {
      try
      {
        FCanExecuteChanged?.Invoke(this,
          EventArgs.Empty);
      }
      catch (Exception)
      {
        throw;
      }
    }

    /// <inheritdoc />
    bool IPresentationCommand.CanExecute(object? parameter)
    {
      // While a run is in progress the predicate is not consulted at all.
      if (IsBusy)
      {
        return false;
      }

      return CanExecuteFunc?.Invoke(parameter) ?? true;
    }

    [SuppressMessage("Fody", "AsyncFixer01:Unnecessary async/await usage", Justification = "Fody")]
    async void IPresentationCommand.Execute(object? parameter)
    {
      // Raised before IsBusy is set, so handlers still see the command as idle.
      FExecuting?.Invoke(this,
        new ValueEventArgs<object>(parameter));
      IsBusy = true;
      try
      {
        // Being async void, Execute returns to its caller at the first incomplete await and the
        // task is not handed back; ConfigureAwait(true) resumes on the captured context, so the
        // finally block runs there.
        await ExecuteAction(parameter)
          .ConfigureAwait(true);
      }
      finally
      {
        // Runs even when the task faults, so a failed run still clears the busy state; Executed
        // comes after the reset, so its handlers see the command idle again.
        IsBusy = false;
        FExecuted?.Invoke(this,
          new ValueEventArgs<object>(parameter));
      }
    }
  }
}
