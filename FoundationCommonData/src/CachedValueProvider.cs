/*
 * Reads the wrapped provider's Value once on first access and serves that cached result
 * afterwards.
 */
namespace Foundation.Common.Data
{
   using System;
   using System.Threading;

   public sealed class CachedValueProvider<T> : IValueProvider<T>
   {
      #region Fields

      private readonly Lazy<T> _value;

      #endregion

      #region Constructors and Destructors

      public CachedValueProvider(IValueProvider<T> source)
      {
         Annotations.Check.NotNull(source, nameof(source));

         // PublicationOnly: racing threads may each read the source, the first result wins, and a
         // throwing read is not cached.
         _value = new Lazy<T>(() => source.Value, LazyThreadSafetyMode.PublicationOnly);
      }

      #endregion

      #region Public Properties

      public T Value => _value.Value;
      #endregion
   }
}
