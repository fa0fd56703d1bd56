/*
 * Base for scanner instances that run at most one task at a time and refuse work after disposal.
 * Execute marks the instance busy under a lock, runs the action, and clears the mark in finally,
 * so a throwing action still frees the instance. A second concurrent call throws instead of
 * waiting. Dispose is idempotent and calls DisposeManaged at most once.
 */
using System;

namespace Calvotor.Aura.Scanner;

internal abstract class ScannerInstanceBase
    : IScannerInstance
{
    private readonly object syncRoot = new();
    private bool isDisposed;
    private bool isExecuting;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        lock (syncRoot)
        {
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;
            if (disposing)
            {
                DisposeManaged();
            }
        }
    }

    protected virtual void DisposeManaged()
    {
    }

    protected T Execute<T>(Func<T> action)
    {
        lock (syncRoot)
        {
            ThrowIfDisposed();
            ThrowIfExecuting();
            isExecuting = true;
        }

        // The lock is released before the action runs, so Dispose is not blocked by a running
        // task.
        try
        {
            return action();
        }
        finally
        {
            lock (syncRoot)
            {
                isExecuting = false;
            }
        }
    }

    private void ThrowIfDisposed()
    {
        if (isDisposed)
        {
            throw new ObjectDisposedException(GetType().FullName);
        }
    }

    private void ThrowIfExecuting()
    {
        if (isExecuting)
        {
            throw new InvalidOperationException("Scanner instance is already executing another task.");
        }
    }
}
