/*
 * Builds a ViewModelTrackingDefinition for one view model type from a placement source and three
 * lists of per-property mappings. Each When method names a command or property with a selector
 * expression. It then lets the caller configure a fresh sub-builder through a callback, builds
 * that sub-builder at once and appends the result to its list. Build combines the placement source
 * from the base class with the three lists.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent
{
    public class ViewModelTrackingBuilder<TViewModel> : PlacementTrackingBuilder<TViewModel, ViewModelTrackingBuilder<TViewModel>>
        where TViewModel : IViewModel
    {
        /// <summary>
        /// Mappings for command executions, property sets and property changes are kept apart.
        /// Several mappings for the same member are all kept, in registration order.
        /// </summary>
        private readonly List<PropertyTrackingDefinition> _commandMappings;
        private readonly List<PropertyTrackingDefinition> _propertySetterMappings;
        private readonly List<PropertyTrackingDefinition> _propertyChangedMappings;

        internal ViewModelTrackingBuilder()
        {
            _commandMappings = new List<PropertyTrackingDefinition>();
            _propertySetterMappings = new List<PropertyTrackingDefinition>();
            _propertyChangedMappings = new List<PropertyTrackingDefinition>();
        }

        /// <summary>
        /// Defines that a specific action should be tracked whenever a command is executed.
        /// </summary>
        /// <param name="commandPropertySelector"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public ViewModelTrackingBuilder<TViewModel> WhenExecuted(
            System.Linq.Expressions.Expression<Func<TViewModel, Commands.IPresentationCommand>> commandPropertySelector,
            Action<CommandTrackingBuilder<TViewModel>> action)
        {
            Check.NotNull(commandPropertySelector, nameof(commandPropertySelector));
            Check.NotNull(action, nameof(action));

            // The selector body must be a plain member access such as vm => vm.SaveCommand; any
            // other expression shape fails this cast with InvalidCastException. Only the member's
            // name is kept.
            var builder = new CommandTrackingBuilder<TViewModel>(((System.Linq.Expressions.MemberExpression)commandPropertySelector.Body).Member.Name);
            action(builder);

            // The sub-builder is built right after the callback returns, so it must be fully
            // configured inside the callback.
            var definition = builder.Build();
            _commandMappings.Add(definition);

            return this;
        }

        public ViewModelTrackingBuilder<TViewModel> WhenPropertySet<TProperty>(
            System.Linq.Expressions.Expression<Func<TViewModel, TProperty>> propertySelector,
            Action<PropertyTrackingBuilder<TViewModel,TProperty>> action)
        {
            Check.NotNull(propertySelector, nameof(propertySelector));
            Check.NotNull(action, nameof(action));

            // Besides being a member access, the selected member must be a property, because a
            // field fails the cast to PropertyInfo.
            var builder = new PropertyTrackingBuilder<TViewModel, TProperty>((System.Reflection.PropertyInfo)((System.Linq.Expressions.MemberExpression)propertySelector.Body).Member);
            action(builder);

            var definition = builder.Build();
            _propertySetterMappings.Add(definition);

            return this;
        }
        public ViewModelTrackingBuilder<TViewModel> WhenPropertyChanged<TProperty>(
            System.Linq.Expressions.Expression<Func<TViewModel, TProperty>> propertySelector,
            Action<PropertyTrackingBuilder<TViewModel, TProperty>> action)
        {
            Check.NotNull(propertySelector, nameof(propertySelector));
            Check.NotNull(action, nameof(action));

            // This works the same as WhenPropertySet, except that the definition goes to the
            // property-changed list.
            var builder = new PropertyTrackingBuilder<TViewModel, TProperty>((System.Reflection.PropertyInfo)((System.Linq.Expressions.MemberExpression)propertySelector.Body).Member);
            action(builder);

            var definition = builder.Build();
            _propertyChangedMappings.Add(definition);

            return this;
        }

        public ViewModelTrackingDefinition Build()
        {
            return new ViewModelTrackingDefinition(typeof(TViewModel),
                                                   BuildPlacementSource(),
                                                   _commandMappings,
                                                   _propertySetterMappings,
                                                   _propertyChangedMappings);
        }
    }
}
