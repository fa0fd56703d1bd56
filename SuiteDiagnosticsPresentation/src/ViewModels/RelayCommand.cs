/*
 * Wraps a synchronous action or a Task-returning delegate as an ICommand, and raises property
 * change notifications for IsBusy while the delegate runs. CanExecute asks an optional predicate.
 * Listeners learn of a changed answer only when UpdateCanExecute is called. Handlers join and
 * leave CanExecuteChanged through a lock-free compare-and-swap loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Foundation.Common;

namespace Suite.Diagnostics.Presentation.ViewModels;

internal class RelayCommand : NotifyPropertyChanged, ICommand
{
    private readonly Func<object?, Task> _execute;
    private readonly Func<bool>? _canExecute;

    private bool _isBusy;
    private EventHandler? _canExecuteChanged;

    public RelayCommand(Action<object?> execute, Func<bool>? canExecute = null)
    {
        // Turns the action into the Task-returning form, so Execute has a single awaiting path.
        _execute = p =>
        {
            execute(p);
            return Task.CompletedTask;
        };

        _canExecute = canExecute;
    }

    public RelayCommand(Func<object?, Task> execute, Func<bool>? canExecute = null)
    {
        _execute = execute;
        _canExecute = canExecute;
    }

    public event EventHandler? CanExecuteChanged
    {
        add
        {
            EventHandler? current = _canExecuteChanged;
            EventHandler? original;
            // Retries until no other thread changed the handler list between the read and the
            // swap, so concurrent subscribers are not lost.
            do
            {
                original = current;
                var combined = (EventHandler?)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref _canExecuteChanged, combined, original);
            } while (current != original);
        }
        remove
        {
            EventHandler? current = _canExecuteChanged;
            EventHandler? original;
            do
            {
                original = current;
                var removed = (EventHandler?)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref _canExecuteChanged, removed, original);
            } while (current != original);
        }
    }

    public bool IsBusy
    {
        get => _isBusy;
        private set => SetProperty(ref _isBusy, value);
    }

    /// <summary>
    /// With no predicate the command can always execute.
    /// </summary>
    public bool CanExecute(object? parameter) => _canExecute == null || _canExecute();

    public async void Execute(object? parameter)
    {
        IsBusy = true;
        try
        {
            await _execute(parameter).ConfigureAwait(false);
        }
        finally
        {
            // Runs even when the delegate throws, so IsBusy never stays true after a failed run.
            IsBusy = false;
        }
    }

    public void UpdateCanExecute()
    {
        // The command does not watch the predicate's inputs, so callers must invoke this after
        // those inputs change.
        _canExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
