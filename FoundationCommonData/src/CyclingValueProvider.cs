/*
 * Serves one element at a time from a sequence that must hold at least one element, stepping
 * forward on Cycle and wrapping to the start after the last one. One lock guards the enumerator,
 * so Value, Cycle, Reset and Assign see a consistent position. The subscriber list is updated
 * without that lock, and each event is raised after the lock is released, carrying the value read
 * inside it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Foundation.Annotations;
using Foundation.Common.Extensions;

namespace Foundation.Common.Data {
    public sealed class CyclingValueProvider<T>: IValueProvider<T>, IValueChangedProvider<T>, IDisposable {
        private readonly object                                             @lock = new object();
        private          EventHandler<ValueEventArgs<T>>                    _valueChanged;
        private          IEnumerator<T>                                     _enumerator;

        /// <summary>
        /// Moves to the first element at once, so Value is valid right after construction; an empty
        /// sequence throws ArgumentOutOfRangeException.
        /// </summary>
        public CyclingValueProvider(IEnumerable<T> enumerable) {
            Check.NotNull(enumerable, nameof(enumerable));
            
            Enumerator = enumerable.GetEnumerator();
            if(!Enumerator.MoveNext()) throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Add and remove retry a compare-and-swap: if another thread replaced the delegate between
        /// the read and CompareExchange, the returned handler differs from the assumed one and the
        /// combine or remove runs again on the newer value.
        /// </summary>
        public event EventHandler<ValueEventArgs<T>> ValueChanged {
            add {
                EventHandler<ValueEventArgs<T>> handler = _valueChanged;
                EventHandler<ValueEventArgs<T>> assumed;

                do {
                    assumed = handler;
                    EventHandler<ValueEventArgs<T>> updated = (EventHandler<ValueEventArgs<T>>)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref _valueChanged, updated, assumed);
                } while(handler != assumed);
            }

            remove {
                EventHandler<ValueEventArgs<T>> handler = _valueChanged;
                EventHandler<ValueEventArgs<T>> assumed;

                do {
                    assumed = handler;
                    EventHandler<ValueEventArgs<T>> updated = (EventHandler<ValueEventArgs<T>>)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref _valueChanged, updated, assumed);
                } while(handler != assumed);
            }
        }

        public T Value {
            get {
                lock(@lock) return Enumerator.Current;
            }
        }

        private IEnumerator<T> Enumerator {
            get { return _enumerator; }
            set { _enumerator = value; }
        }

        /// <summary>
        /// An empty replacement throws before the old enumerator is touched; otherwise the old one
        /// is disposed and the new one is left on its first element.
        /// </summary>
        public void Assign(IEnumerable<T> enumerable) {
            Check.NotNull(enumerable, nameof(enumerable));

            T next;
            bool eq;

            lock(@lock) {
                IEnumerator<T> newEnumerator = enumerable.GetEnumerator();
                if(!newEnumerator.MoveNext()) throw new ArgumentOutOfRangeException();

                next = newEnumerator.Current;
                // eq is true when the values differ, so nothing is raised if the visible value
                // stays the same, e.g. at 1, assigning {1,3} raises no event.
                eq = !EqualityComparer<T>.Default.Equals(Enumerator.Current, next);

                Enumerator.Dispose();
                Enumerator = newEnumerator;
            }

            if(eq) _valueChanged.Emit(this, next);
        }

        public T Cycle() {
            T next;

            lock(@lock) {
                // After the last element, MoveNext fails and the enumerator rewinds to the first,
                // so with {1,2} successive calls return 2, 1, 2; the event fires on every call.
                if(!Enumerator.MoveNext()) ResetEnumerator();
                next = Enumerator.Current;
            }

            _valueChanged.Emit(this, next);
            return next;
        }

        /// <summary>
        /// Raises ValueChanged even when the first element is already current.
        /// </summary>
        public void Reset() {
            T eq;

            lock(@lock) {
                ResetEnumerator();
                eq = Enumerator.Current;
            }

            _valueChanged.Emit(this, eq);
        }

        public void Dispose() { Enumerator.Dispose(); }

        private void ResetEnumerator() {
            // Locks in C# are re-entrant, so Cycle and Reset can call this while holding the lock.
            lock(@lock) {
                Enumerator.Reset();
                Enumerator.MoveNext();
            }
        }
    }
}
