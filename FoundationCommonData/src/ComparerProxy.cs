/*
 * Relays a source valuable's reads and writes, but forwards its change notifications only when the
 * comparer judges the new value different from the last one seen. The proxy subscribes in its
 * constructor and must be disposed to unsubscribe from the source.
 */
namespace Foundation.Common.Data
{
   using System;
   using System.Collections.Generic;
   using System.Diagnostics;

   using Common;

   [DebuggerDisplay("Value = {" + nameof(Valuable<object>.Value) + "}")]
   internal sealed class ComparerProxy<T> : Valuable<T>, IDisposable
   {
      #region Fields

      private T _oldValue;

      private readonly Valuable<T> _source;

      private readonly IEqualityComparer<T> _comparer;

      #endregion

      public ComparerProxy(Valuable<T> source, IEqualityComparer<T> comparer)
      {
         _source = source;
         _comparer = comparer;

         Source.ValueChanged += HandleValueChanged;
         _oldValue = Source.Value;
      }

      #region Public Properties

      public override T Value
      {
         get => Source.Value;
         set => Source.Value = value;
      }

      #endregion

      #region Properties

      private Valuable<T> Source
      {
         [DebuggerStepThrough]
         get => _source;
      }

      private IEqualityComparer<T> Comparer
      {
         [DebuggerStepThrough]
         get => _comparer;
      }

      #endregion

      #region IDisposable Members

      public void Dispose()
      {
         Source.ValueChanged -= HandleValueChanged;
      }

      #endregion

      #region Event Handling

      private void HandleValueChanged(object sender, ValueEventArgs<T> e)
      {
         var oldValue = _oldValue;
         // The baseline is updated even when the change is suppressed, so later comparisons are
         // against the latest source value.
         _oldValue = e.Value;

         if (Comparer.Equals(e.Value, oldValue)) return;

         // _oldValue already holds e.Value here, so the new value is what gets raised.
         RaiseValueChanged(_oldValue);
      }

      #endregion
   }
}
