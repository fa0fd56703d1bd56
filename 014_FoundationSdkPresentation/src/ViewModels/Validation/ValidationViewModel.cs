/*
 * View model base that checks properties against per-property rules and reports the results
 * through the data-error interface. Rules registered by property expression are stored by property
 * name, each starting with a valid result. After OnInitialize, each PropertyChanged for a ruled
 * property reads the current value by reflection and reruns its rule, and Validate reruns every
 * rule. When a result changes, it is stored and ErrorsChanged, IsValid and HasErrors are raised.
 * OnCleanup detaches the handler and drops all rules and results, so rules must be registered
 * again afterwards.
 */
using Foundation.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Foundation.Sdk.Presentation.ViewModels.Validation
{
    public abstract class ValidationViewModel : ViewModel, IValidationAware
    {
        /// <summary>
        /// Both dictionaries gain keys together and are cleared together, so every rule has a
        /// stored result and SetValidationResult can index directly.
        /// </summary>
        private readonly Dictionary<string, Func<object, ValidationResult>> _validationFunctions;
        private readonly Dictionary<string, ValidationResult> _validationResults;

        protected ValidationViewModel()
        {
            _validationFunctions = new Dictionary<string, Func<object, ValidationResult>>();
            _validationResults = new Dictionary<string, ValidationResult>();
        }

        /// <inheritdoc />
        public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

        /// <inheritdoc />
        public bool HasErrors => _validationResults.Any(pair => !pair.Value.IsValid);

        /// <inheritdoc />
        public bool IsValid => !HasErrors;

        /// <inheritdoc />
        public IEnumerable GetErrors(string? propertyName)
        {
            // Only one message is kept per property. A null name, a property without a rule or a
            // valid result each yield an empty sequence.
            if (propertyName != null && _validationResults.TryGetValue(propertyName, out var result) && !result.IsValid)
            {
                return new[] { result.Error };
            }

            return Enumerable.Empty<string>();
        }

        public void Validate()
        {
            foreach (var pair in _validationFunctions)
            {
                ValidateProperty(pair.Key);
            }
        }

        protected override void OnInitialize()
        {
            PropertyChanged += OnPropertyChanged;

            base.OnInitialize();
        }

        protected override void OnCleanup()
        {
            PropertyChanged -= OnPropertyChanged;

            _validationFunctions.Clear();
            _validationResults.Clear();

            base.OnCleanup();
        }

        protected void RegisterValidationRule<T>(Expression<Func<T>> propertyExpression, Func<T, ValidationResult> validationFunc)
        {
            Check.NotNull(propertyExpression, nameof(propertyExpression));
            Check.NotNull(validationFunc, nameof(validationFunc));

            // The cast needs a direct member access such as () => Name; any other lambda body
            // throws InvalidCastException here.
            var propertyName = ((MemberExpression) propertyExpression.Body).Member.Name;

            RegisterValidationRuleCore(propertyName, o => validationFunc((T) o));
        }

        private void RegisterValidationRuleCore(string propertyName, Func<object, ValidationResult> validationFunc)
        {
            // Dictionary.Add throws ArgumentException if the same property gets a second rule.
            _validationFunctions.Add(propertyName, validationFunc);
            _validationResults.Add(propertyName, ValidationResult.Valid);
        }

        private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            ValidateProperty(e.PropertyName!);
        }

        private void ValidateProperty(string propertyName)
        {
            if (propertyName != null && _validationFunctions.TryGetValue(propertyName, out var validationFunc))
            {
                var value = GetType().GetProperty(propertyName)?.GetValue(this);
                // A null value, or a name with no public property, skips the rule and keeps the
                // previous result.
                if (value != null)
                {
                    var result = validationFunc(value);

                    SetValidationResult(propertyName, result);
                }
            }
        }

        private void SetValidationResult(string propertyName, ValidationResult result)
        {
            // Nothing is raised unless ValidationResult's != operator reports a change. The
            // IsValid and HasErrors notifications re-enter OnPropertyChanged, but they stop at the
            // rule lookup unless rules exist for those names.
            if (_validationResults[propertyName] != result)
            {
                // update validation result
                _validationResults[propertyName] = result;

                // raise event
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));

                // raise notification
                RaisePropertyChanged(nameof(IsValid));
                RaisePropertyChanged(nameof(HasErrors));
            }
        }
    }
}
