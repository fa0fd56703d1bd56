/*
 * Projects an observable collection into a transforming list of cleanable components. The list is
 * given a callback that calls Cleanup on the target item.
 */
using System;
using Foundation.Common.Collections;
using Foundation.Composition.Lifetimes;

namespace Foundation.Sdk.Composition
{
	public static class ObservableCollectionExtensions
	{
		public static IObservableReadOnlyCollection<TOut> Select<TIn, TOut>(this IObservableReadOnlyCollection<TIn> source, Func<TIn, TOut> selector)
			where TOut : ICleanableComponent
		{
			return new TransformingObservableList<TIn, TOut>(source, selector, (sourceItem, targetItem) => targetItem.Cleanup());
		}

		public static IObservableReadOnlyCollection<TOut> Select<TIn, TOut>(this IObservableReadOnlyCollection<TIn> source, IFactory<TOut> factory)
			where TIn : class
			where TOut : class, ICleanableComponent
		{
			// Each source item is handed to the factory as an explicit dependency to build its
			// target component.
			return new TransformingObservableList<TIn, TOut>(
				source,
				item => factory.Create(ExplicitDependency.From(item, false)),
				(sourceItem, targetItem) => targetItem.Cleanup());
		}
	}
}
