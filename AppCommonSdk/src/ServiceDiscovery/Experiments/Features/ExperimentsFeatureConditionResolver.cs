using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Sdk.Features;
using Foundation.Sdk.Features.Toggling;
using Foundation.ServiceDiscovery.Configuration;

namespace App.Common.Sdk.ServiceDiscovery.Experiments.Features
{
    /// <summary>
    /// A feature condition resolver for <see cref="ExperimentFeatureCondition"/> conditions.
    /// </summary>
    internal sealed class ExperimentsFeatureConditionResolver : IFeatureConditionResolver, INotifyFeatureConditionsChanged, IAsyncDisposable, IDisposable
    {
        #region Fields
        /// <summary>
        /// Holds the latest discovered toggles, so each Resolve call reads the current values
        /// without waiting on discovery.
        /// </summary>
        private readonly SynchronousValueHolder<ExperimentsToggles> _experimentsValueHolder;
        #endregion


        #region Events
        /// <summary>
        /// Occurs when some relevant to this resolver conditions happen or have been changed.
        /// </summary>
        public event EventHandler? ConditionsChanged;
        #endregion


        #region Constructors
        /// <summary>
        /// Initializes new instance of <see cref="ExperimentsFeatureConditionResolver"/>.
        /// </summary>
        /// <param name="experimentsDiscoverer">The experiments configuration discoverer.</param>
        /// <exception cref="ArgumentNullException"><paramref name="experimentsDiscoverer"/> is <c>null</c>.</exception>
        public ExperimentsFeatureConditionResolver(IServiceConfigurationDiscoverer<ExperimentsToggles> experimentsDiscoverer)
        {
            Check.NotNull(experimentsDiscoverer, nameof(experimentsDiscoverer));

            // Subscribed after the holder exists; both dispose paths unsubscribe first so that no
            // change event arrives during disposal.
            _experimentsValueHolder = experimentsDiscoverer.ToValueHolder();
            _experimentsValueHolder.ValueChanged += OnExperimentsValueHolderValueChanged;
        }
        #endregion


        #region IDisposable/IAsyncDisposable members
        /// <summary>
        /// Asynchronously releases the unmanaged resources used by this <see cref="IAsyncDisposable"/> and optionally releases the managed resources.
        /// </summary>
        /// <returns>A task that represents the asynchronous dispose operation.</returns>
        public async ValueTask DisposeAsync()
        {
            _experimentsValueHolder.ValueChanged -= OnExperimentsValueHolderValueChanged;

            await _experimentsValueHolder.DisposeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Releases the unmanaged resources used by this <see cref="IDisposable"/> and optionally releases the managed resources.
        /// </summary>
        /// <remarks>
        /// This method overload releases both managed and unmanaged resources.
        /// </remarks>
        public void Dispose()
        {
            _experimentsValueHolder.ValueChanged -= OnExperimentsValueHolderValueChanged;

            _experimentsValueHolder.Dispose();
        }
        #endregion


        #region IFeatureConditionResolver members
        /// <summary>
        /// Checks whether condition can be processed.
        /// </summary>
        /// <param name="condition">The condition to be checked.</param>
        /// <returns><c>true</c> if condition can be processed otherwise <c>false</c>.</returns>
        public bool CanProcess(IFeatureCondition condition) => condition is ExperimentFeatureCondition;

        /// <summary>
        /// Resolves a condition into a concrete value that must be acceptable within a given condition context.
        /// </summary>
        /// <param name="condition">A condition to be resolved.</param>
        /// <returns>The resolved condition.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="condition"/> is <c>null</c>.</exception>
        /// <exception cref="InvalidOperationException"><paramref name="condition"/> is not of type <see cref="ExperimentFeatureCondition"/>.</exception>
        /// <exception cref="InvalidCastException"><paramref name="condition"/> is not of type <see cref="ExperimentFeatureCondition"/>.</exception>
        public bool Resolve(IFeatureCondition condition)
        {
            Check.NotNull(condition, nameof(condition));

            var experimentFeatureCondition = Check.OfType<IFeatureCondition, ExperimentFeatureCondition>(condition, nameof(condition));

            if (experimentFeatureCondition.KeyMatchPolicy == ExperimentFeatureConditionKeyMatchPolicy.EndsWith)
            {
                // A suffix matches several toggles when their names share an ending, and the
                // condition holds if any one of them satisfies the policy. For example, the suffix
                // "dark" matches both "ui.Dark" and "menu.dark", so either one being true is
                // enough.
                return _experimentsValueHolder.Value.Where(pair => pair.Key.EndsWith(experimentFeatureCondition.ExperimentKey, StringComparison.OrdinalIgnoreCase)).Any(pair => ValueMatchesPolicy(pair.Value, experimentFeatureCondition.Policy));
            }

            // An exact key that is absent counts as not satisfied under either policy.
            if (!_experimentsValueHolder.Value.TryGetValue(experimentFeatureCondition.ExperimentKey, out var val))
                return false;

            return ValueMatchesPolicy(val, experimentFeatureCondition.Policy);
        }

        private static bool ValueMatchesPolicy(object val, ExperimentFeatureConditionPolicy policy)
        {
            switch (policy)
            {
                case ExperimentFeatureConditionPolicy.EqualToTrue:
                    // The value may be a bool or a string, so it goes through ToString. A value of
                    // true, "True" or "true" passes, while "1", "yes", false or null do not.
                    if (bool.TryParse(val?.ToString(), out var boolVal) && boolVal)
                        return true;
                    break;
                case ExperimentFeatureConditionPolicy.Contains:
                    // Contains only requires that the key was found; the value itself is not
                    // examined.
                    return true;
            }
            // Covers a false or unparsable value under EqualToTrue and any policy value this
            // switch does not handle.
            return false;
        }
        #endregion


        #region Event handelers
        private void OnExperimentsValueHolderValueChanged(object? sender, ValueEventArgs<ExperimentsToggles> e)
        {
            // Subscribers get no toggle data and must resolve their conditions again to pick up
            // the new values.
            ConditionsChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
