using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Keeps track of tasks started by its owner so that none is left running unobserved:
    /// a task leaves the pool when it ends, its exception is reported through
    /// <see cref="ExceptionPolicy"/>, and Dispose waits for the tasks still in the pool.
    /// </summary>
    public sealed class TaskPool : IDisposable
    {
        private readonly object _sync = new object();
        private readonly HashSet<Task> _tasks = new HashSet<Task>();
        private bool _disposed;

        public void AddTask(Task task)
        {
            Check.NotNull(task, nameof(task));

            lock (_sync)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(nameof(TaskPool));
                }

                _tasks.Add(task);
            }

            task.ContinueWith(Remove, TaskScheduler.Default);
        }

        private void Remove(Task task)
        {
            lock (_sync)
            {
                _tasks.Remove(task);
            }

            if (task.IsFaulted && !(task.Exception!.GetBaseException() is OperationCanceledException))
            {
                ExceptionPolicy.ReportException(task.Exception.GetBaseException());
            }
        }

        /// <summary>Takes no more tasks and waits for those still in the pool to end.</summary>
        public void Dispose()
        {
            Task[] tasks;
            lock (_sync)
            {
                _disposed = true;
                tasks = _tasks.ToArray();
            }

            try
            {
                Task.WaitAll(tasks);
            }
            catch (AggregateException)
            {
                // Each failure is reported when its task leaves the pool.
            }
        }
    }
}
