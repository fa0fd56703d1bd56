// Stand-in for Microsoft.Expression.Interactivity.Core.DataTrigger (Blend SDK): runs its actions
// when the bound value equals Value, each time the binding changes.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>
    /// Unlike the Blend SDK trigger, its actions are plain delegates, and it compares only for
    /// equality, with no Comparison property.
    /// </summary>
    public class DataTrigger : DependencyObject
    {
        public static readonly DependencyProperty BindingProperty = DependencyProperty.Register(
            nameof(Binding), typeof(object), typeof(DataTrigger), new PropertyMetadata(null, OnBindingChanged));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(object), typeof(DataTrigger), new PropertyMetadata(null));

        private DependencyObject associatedObject;

        /// <summary>
        /// Run in order each time the trigger fires.
        /// </summary>
        public IList<System.Action<object>> Actions { get; } = new List<System.Action<object>>();

        public object Binding
        {
            get => GetValue(BindingProperty);
            set => SetValue(BindingProperty, value);
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        protected DependencyObject AssociatedObject => associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            associatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            if (associatedObject != null)
            {
                OnDetaching();
                associatedObject = null;
            }
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        /// <summary>
        /// Fires when the bound value equals Value; a text Value is first converted to the bound
        /// value's type.
        /// </summary>
        protected virtual void EvaluateBindingChange(object args)
        {
            if (Matches(Binding, Value))
            {
                foreach (var action in Actions)
                {
                    action(args);
                }
            }
        }

        private static bool Matches(object bound, object value)
        {
            if (bound != null && value is string text && !(bound is string))
            {
                var converter = TypeDescriptor.GetConverter(bound.GetType());
                if (converter.CanConvertFrom(typeof(string)))
                {
                    value = converter.ConvertFrom(null, CultureInfo.InvariantCulture, text);
                }
            }

            return Equals(bound, value);
        }

        private static void OnBindingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((DataTrigger)sender).EvaluateBindingChange(e);
        }
    }
}
