/*
 * Enumerates a list once in circular order, starting from a chosen index and wrapping past the end
 * back to the start. Offset counts the steps taken, starting at -1 before the first MoveNext, and
 * Index adds it to StartIndex. Dispose drops the list, after which Index, Current, MoveNext and
 * Reset throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;

namespace Backend.UserApi.Misc
{
  internal class Rotator<TItem> : IEnumerator<TItem>
  {
    private List<TItem> items;

    internal Rotator(List<TItem> items, int startIndex)
    {
      Check.NotNull(items, nameof(items));

      this.items = items;
      StartIndex = startIndex;
      Offset     = -1;
    }

    public int Index
    {
      get
      {
        CheckDisposed();
        if (Offset == -1)
        {
          throw new ArgumentOutOfRangeException(nameof(Index), "Call MoveNext first.");
        }

        if (Offset >= items.Count)
        {
          throw new ArgumentOutOfRangeException(nameof(Index), "Index is out of range.");
        }
        // Example: with 5 items and StartIndex 3, Offsets 0 to 4 give indexes 3, 4, 0, 1, 2. A
        // single subtraction keeps the result in range only while StartIndex lies in 0 to Count-1.
        int result = Offset + StartIndex;

        if (result > items.Count - 1)
        {
          result -= items.Count;
        }

        return result;
      }
    }

    public virtual TItem Current
    {
      get
      {
        CheckDisposed();
        if (Offset == -1)
        {
          throw new ArgumentOutOfRangeException(nameof(Index), "Call MoveNext first.");
        }
        return items[Index];
      }
    }

    object System.Collections.IEnumerator.Current => Current;

    protected IReadOnlyCollection<TItem> Items => items.AsReadOnly();
    protected int StartIndex { get; }
    protected int Offset { get; set; }

    public void Dispose()
    {
      items = null;
    }

    public virtual bool MoveNext()
    {
      CheckDisposed();
      // An empty list returns false at once. Otherwise each item is visited once before MoveNext
      // returns false.
      return ++Offset < items.Count;
    }

    public virtual void Reset()
    {
      CheckDisposed();
      Offset = -1;
    }

    protected void CheckDisposed()
    {
      if (items == null)
      {
        throw new ObjectDisposedException(GetType().Name);
      }
    }
  }
}
