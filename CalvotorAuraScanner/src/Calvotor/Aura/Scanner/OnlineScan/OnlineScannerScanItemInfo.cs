/*
 * Tracks one item queued for an online scan and every caller waiting on its result. Each
 * CreateTask call adds a TaskCompletionSource paired with a task info that holds its cancellation
 * registration and timeout. The item moves from Uninitialized to Enqueued (Initialize), then
 * Processing (StartTimeoutCountdown), then FinishedProcessing (SetResult), and Dispose moves it to
 * Destroyed from any state. Timeouts start only once processing begins, and waiters added after
 * the result arrives are completed at once. When cancellation or timeout removes the last waiter,
 * the Cancelled event fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Aura.Communicator.Communication.Models;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Common.Extensions;

namespace Calvotor.Aura.Scanner.OnlineScan
{
    record OnlineScannerScanItemInfoData(string PeHash, ScanFileType FileType);

    internal sealed class OnlineScannerScanItemInfo : IOnlineScannerScanItemInfo, IDisposable
    {
        private readonly IFactory<IOnlineScannerTaskInfo> _taskInfoFactory;
        /// <summary>
        /// Maps each pending waiter to its task info. Entries leave only through cancellation or
        /// timeout; SetResult and Dispose complete the waiters but leave the entries in place.
        /// </summary>
        private readonly Dictionary<TaskCompletionSource<OnlineScanResult>, IOnlineScannerTaskInfo> _scanTasks =
            new Dictionary<TaskCompletionSource<OnlineScanResult>, IOnlineScannerTaskInfo>(1);
        /// <summary>
        /// _lock guards _state, _result and _scanTasks. _destroyLock wraps all of Dispose, so a
        /// concurrent second Dispose waits until the first has finished disposing infos and
        /// faulting waiters.
        /// </summary>
        private readonly object _lock = new object();
        private readonly object _destroyLock = new object();

        private State _state;

        private OnlineScanResult? _result;

        private bool _isDestroyed;

        private EventHandler? _cancelled;

        private readonly LinkedListNode<string> _queueNode;

        private OnlineScannerScanItemInfoData _data = null!;
        private OnlineScanPriority _priority;

        public OnlineScannerScanItemInfo([NotNull] IFactory<IOnlineScannerTaskInfo> taskInfoFactory)
        {
            // Starts with an empty value that Initialize replaces with the hash; Hash reads the
            // node's value, so it stays empty until then.
            _queueNode = new LinkedListNode<string>(string.Empty);
            Check.NotNull(taskInfoFactory, nameof(taskInfoFactory));

            this._taskInfoFactory = taskInfoFactory;
        }

        /// <summary>
        /// Both accessors use a compare-and-swap loop. They build the new delegate from the value
        /// they last saw, and install it only if the field still holds that value; otherwise they
        /// retry with the value that CompareExchange returned, so concurrent subscriptions are not
        /// lost.
        /// </summary>
        public event EventHandler? Cancelled
        {
            add
            {
                EventHandler? handler = _cancelled;
                EventHandler? assumed;

                do
                {
                    assumed = handler;
                    var combined = (EventHandler) Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref _cancelled, combined, assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler? handler = _cancelled;
                EventHandler? assumed;

                do
                {
                    assumed = handler;
                    var removed = (EventHandler?) Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref _cancelled, removed, assumed);
                } while (handler != assumed);
            }
        }

        public LinkedListNode<string> QueueNode => _queueNode;
        public string Hash => QueueNode.Value!;
        public OnlineScannerScanItemInfoData Data { get => _data; private set => _data = value; }

        public OnlineScanPriority Priority {
            get => _priority;
            set => _priority = value;
        }

        /// <summary>
        /// True while at least one waiter has not been removed by cancellation or timeout.
        /// </summary>
        public bool IsAlive {
            get {
                lock (_lock)
                    return _scanTasks.Count > 0;
            }
        }

        /// <summary>
        /// A one-way flag kept apart from _state and Dispose. Setting it to false throws, and
        /// setting it to true a second time throws.
        /// </summary>
        public bool IsDestroyed {
            get => _isDestroyed;
            set {
                if (!value)
                    throw new ArgumentException($"Chagning {nameof(IsDestroyed)} back to {value} is not supported.");

                if (_isDestroyed)
                    throw new InvalidOperationException("Can't mark as Destroyed twice");
                _isDestroyed = value;
            }
        }

        /// <summary>
        /// Builds text shaped like a record's, for example "OnlineScannerScanItemInfo { Hash = abc,
        /// Data = ..., Priority = ... }".
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(nameof(OnlineScannerScanItemInfo));
            builder.Append(" { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Hash = " + Hash + ", ");
            builder.Append($"{nameof(Data)} = {Data}, ");
            builder.Append($"{nameof(Priority)} = {Priority}");
            return true;
        }

        public void Initialize(string hash, OnlineScannerScanItemInfoData data, OnlineScanPriority priority)
        {
            lock (_lock)
            {
                // Allowed only once, from Uninitialized; a second call throws
                // InvalidOperationException.
                ValidateState(State.Uninitialized);
                _state = State.Enqueued;
                QueueNode.Value = hash;
                Data = data;
                Priority = priority;
            }
        }

        public void Dispose()
        {
            lock (_destroyLock)
            {
                TaskCompletionSource<OnlineScanResult>[] tasks;
                IOnlineScannerTaskInfo[] infos;

                lock (_lock)
                {
                    // Makes Dispose idempotent: a later call returns without faulting anything
                    // again.
                    if (_state == State.Destroyed)
                        return;
                    _state = State.Destroyed;
                    tasks = _scanTasks.Keys.ToArray();
                    infos = _scanTasks.Values.ToArray();
                }

                // Infos are disposed and waiters faulted outside _lock, working from the snapshot
                // taken under it.
                infos.DisposeAll();

                foreach (TaskCompletionSource<OnlineScanResult> task in tasks)
                    task.TrySetException(new ObjectDisposedException(typeof(OnlineScannerScanItemInfo).FullName!));
            }
        }

        public Task<OnlineScanResult> CreateTask(TimeSpan timeout, CancellationToken token)
        {
            // RunContinuationsAsynchronously keeps awaiting code from running inline on the thread
            // that completes the task, which may be inside this class's callbacks.
            var scanTask = new TaskCompletionSource<OnlineScanResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            bool runItemCancelled = false;
            lock (_lock)
            {
                ValidateStateNotDisposed();
                ValidateStateInitialized();

                CancellationTokenRegistration registration = token.Register(() =>
                {
                    // If the token is already cancelled, Register runs this callback synchronously
                    // while _lock is held. Running inline then would look up scanTask before it is
                    // added below, find nothing, and leave the entry behind. Deferring the work to
                    // the thread pool lets the Add happen first.
                    if (Monitor.IsEntered(_lock))
                        Task.Run(TrySetCancelled);
                    else
                        TrySetCancelled();

                    void TrySetCancelled()
                    {
                        RemoveTaskCompletionSourceAndDisposeInfo(scanTask);
                        scanTask.TrySetCanceled();
                    }
                });

                IOnlineScannerTaskInfo taskInfo = _taskInfoFactory.CreateTransient();
                taskInfo.Initialize(timeout, registration);

                _scanTasks.Add(scanTask, taskInfo);

                // In Enqueued, the timeout waits for StartTimeoutCountdown. In Processing, it
                // starts now. In FinishedProcessing, the stored result is handed over after the
                // lock is released.
                switch (_state)
                {
                    case State.Processing:
                        StartTimeout(scanTask, taskInfo);
                        break;
                    case State.FinishedProcessing:
                        runItemCancelled = true;
                        break;
                }
            }

            if (runItemCancelled)
                TrySetResult(scanTask);

            return scanTask.Task;
        }

        public void StartTimeoutCountdown()
        {
            lock (_lock)
            {
                // Allowed only from Enqueued; starts the timeout of every waiter registered so
                // far.
                ValidateState(State.Enqueued);

                _state = State.Processing;
                foreach (KeyValuePair<TaskCompletionSource<OnlineScanResult>, IOnlineScannerTaskInfo> pair in _scanTasks)
                {
                    StartTimeout(pair.Key, pair.Value);
                }
            }
        }

        public void SetResult(OnlineScanResult onlineScanResult)
        {
            TaskCompletionSource<OnlineScanResult>[] tasks;
            lock (_lock)
            {
                // Allowed only from Processing. The result is stored under the lock, and the
                // waiters are completed from a snapshot outside it.
                ValidateState(State.Processing);
                _state = State.FinishedProcessing;
                _result = onlineScanResult;
                tasks = _scanTasks.Keys.ToArray();
            }

            foreach (TaskCompletionSource<OnlineScanResult> task in tasks)
                TrySetResult(task);
        }

        private void TrySetResult(TaskCompletionSource<OnlineScanResult> task)
        {
            // Reached only after _result is set together with FinishedProcessing. TrySetResult
            // leaves tasks that were already cancelled, timed out or faulted unchanged.
            if (_result == null)
                throw new InvalidOperationException("No result");

            task.TrySetResult(_result.Value);
        }

        private void StartTimeout(TaskCompletionSource<OnlineScanResult> key, IOnlineScannerTaskInfo value)
        {
            value.StartTimeoutCountdown(() =>
            {
                // Uses the same deferral as the cancellation callback, for the case where the
                // countdown fires on a thread that already holds _lock.
                if (Monitor.IsEntered(_lock))
                    Task.Run(SetTimeoutException);
                else
                    SetTimeoutException();

                void SetTimeoutException()
                {
                    RemoveTaskCompletionSourceAndDisposeInfo(key);
                    key.TrySetException(new TimeoutException($"Scan took longer than {value.Timeout}"));
                }
            });
        }

        /// <summary>
        /// A second removal of the same source finds nothing and returns. This lets cancellation
        /// and timeout race while disposing the info and raising the event at most once per source.
        /// </summary>
        private void RemoveTaskCompletionSourceAndDisposeInfo(TaskCompletionSource<OnlineScanResult> taskCompletionSource)
        {
            IOnlineScannerTaskInfo taskInfo;
            bool lastTask;
            lock (_lock)
            {
                if (!_scanTasks.TryGetValue(taskCompletionSource, out taskInfo!))
                    return;
                _scanTasks.Remove(taskCompletionSource);
                lastTask = _scanTasks.Count == 0;
            }

            // Raised outside _lock, and only when this removal empties the map. For example, with
            // two waiters, cancelling the first leaves one entry and raises nothing, while
            // cancelling the second raises Cancelled.
            if (lastTask)
                _cancelled?.Invoke(this, EventArgs.Empty);

            taskInfo.Dispose();
        }

        private void ValidateStateNotDisposed()
        {
            if (_state == State.Destroyed)
                throw new ObjectDisposedException(typeof(OnlineScannerScanItemInfo).FullName!);
        }

        private void ValidateStateInitialized()
        {
            if (_state == State.Uninitialized)
                throw new InvalidOperationException("");
        }

        private void ValidateState(State state)
        {
            if (_state != state)
            {
                // A destroyed item reports ObjectDisposedException instead of a state mismatch,
                // whichever state was expected.
                if (_state == State.Destroyed)
                    throw new ObjectDisposedException(typeof(OnlineScannerScanItemInfo).FullName!);
                throw new InvalidOperationException($"Needs to be in {state} state, but is in {_state}");
            }
        }

        private enum State
        {
            Uninitialized,
            Enqueued,
            Processing,
            FinishedProcessing,
            Destroyed
        }
    }
}
