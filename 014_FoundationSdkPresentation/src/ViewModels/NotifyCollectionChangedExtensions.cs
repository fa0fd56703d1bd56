using System;
using System.Collections.Specialized;
using Foundation.Annotations;
using Foundation.Common;

namespace Foundation.Sdk.Presentation.ViewModels
{
    public static class NotifyCollectionChangedExtensions
    {
        /// <summary>
        /// Runs the action on every change of the collection; disposing the result detaches it.
        /// </summary>
        public static IDisposable Bind(this INotifyCollectionChanged source, Action action)
        {
            Check.NotNull(source, nameof(source));
            Check.NotNull(action, nameof(action));

            NotifyCollectionChangedEventHandler handler = (sender, e) => action();
            source.CollectionChanged += handler;
            return Disposable.Create(() => source.CollectionChanged -= handler);
        }
    }
}
