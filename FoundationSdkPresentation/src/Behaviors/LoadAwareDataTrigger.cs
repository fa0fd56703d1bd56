/*
 * Blend interactivity DataTrigger that also re-evaluates its binding when its associated element
 * loads, not only when the bound value changes.
 */
using System.Windows;
using Microsoft.Expression.Interactivity.Core;

namespace Foundation.Sdk.Presentation.Behaviors
{
    public class LoadAwareDataTrigger : Microsoft.Expression.Interactivity.Core.DataTrigger
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // Only FrameworkElements raise Loaded; other associated objects get the base trigger's
            // behavior alone.
            if (AssociatedObject is FrameworkElement frameworkElement)
            {
                frameworkElement.Loaded += FrameworkElement_Loaded;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject is FrameworkElement frameworkElement)
            {
                frameworkElement.Loaded -= FrameworkElement_Loaded;
            }
        }

        private void FrameworkElement_Loaded(object sender, RoutedEventArgs e)
        {
            EvaluateBindingChange(null);
        }
    }
}
