/*
 * Binds a view model property to an action and ties the binding's lifetime to the view model's
 * CleanedUp event.
 */
using System;
using System.Linq.Expressions;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.ViewModels
{
    public static class ViewModelBindingExtensions
    {
        // ---------------------------------------- public instance methods

        public static void BindAutoCleanup<TSource, TProperty>(this TSource source,
            Expression<Func<TSource, TProperty>> sourcePropertySelector, Action action) where TSource : IViewModel
        {
            var bindingToken = source.Bind(sourcePropertySelector, action);
            // The binding token lives until CleanedUp fires; the handler then detaches itself
            // before disposing the token, so a later CleanedUp won't dispose it a second time.
            source.CleanedUp += OnCleanup;

            void OnCleanup(object sender, EventArgs e)
            {
                source.CleanedUp -= OnCleanup;
                bindingToken.Dispose();
            }
        }
    }
}
