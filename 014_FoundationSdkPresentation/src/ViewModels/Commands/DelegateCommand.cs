/*
 * Wraps a synchronous action and an optional predicate as a presentation command. Execute raises
 * Executing, runs the action and raises Executed in a finally block, so Executed follows even when
 * the action throws. There is no busy state: CanExecute depends only on the predicate, and
 * CanExecuteChanged is raised only when a caller invokes NotifyCanExecuteChanged. Event
 * subscriptions are kept with lock-free compare-and-swap loops.
 */
using System;
using Foundation.Annotations;
using Foundation.Common;

namespace Foundation.Sdk.Presentation.ViewModels.Commands
{
  public sealed class DelegateCommand: IPresentationCommand
  {
    /// <summary>
    /// Runs synchronously on the caller's thread for each Execute call.
    /// </summary>
    private readonly Action<object?> ExecuteAction;
    /// <summary>
    /// Optional predicate; when null, CanExecute answers true for every parameter.
    /// </summary>
    private readonly Func<object?, bool> CanExecuteFunc;

    private EventHandler? FCanExecuteChanged;
    private EventHandler<ValueEventArgs<object>>? FExecuting;
    private EventHandler<ValueEventArgs<object>>? FExecuted;

    public DelegateCommand(Action<object?> executeAction,
      Func<object?, bool>? canExecuteFunc = null)
    {
      Check.NotNull(executeAction,
        nameof(executeAction));

      ExecuteAction = executeAction;
      CanExecuteFunc = canExecuteFunc;
    }

    /// <summary>
    /// For an action and a predicate that take no command parameter.
    /// </summary>
    public DelegateCommand(Action executeAction,
      Func<bool>? canExecuteFunc = null)
      : this(_ => executeAction(),
        canExecuteFunc == null ? null : _ => canExecuteFunc())
    {
      // The wrapping lambda given to the chained constructor is never null, so that check always
      // passes; only this one, which runs afterwards, rejects a null executeAction.
      Check.NotNull(executeAction,
        nameof(executeAction));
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
          // If another thread replaced the list between the read and this exchange,
          // CompareExchange returns that newer list and the loop combines onto it again instead of
          // overwriting it.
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
          // Delegate.Remove takes off the last matching occurrence of the handler; the field
          // becomes null once the final handler is gone.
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
      // Same retry pattern as CanExecuteChanged, used for both Executing and Executed.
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

    /// <inheritdoc />
    public void NotifyCanExecuteChanged() => FCanExecuteChanged?.Invoke(this, EventArgs.Empty);

    /// <inheritdoc />
    bool IPresentationCommand.CanExecute(object? parameter) => CanExecuteFunc?.Invoke(parameter) ?? true;

    /// <inheritdoc />
    void IPresentationCommand.Execute(object? parameter)
    {
      // Handlers run before the action and receive the same parameter, which may be null.
      FExecuting?.Invoke(this,
        new ValueEventArgs<object>(parameter));
      try
      {
        // An exception from the action leaves Execute only after Executed has been raised.
        ExecuteAction(parameter);
      }
      finally
      {
        FExecuted?.Invoke(this,
          new ValueEventArgs<object>(parameter));
      }
    }
  }
}
