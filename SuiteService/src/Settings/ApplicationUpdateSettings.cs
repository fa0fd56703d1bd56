/*
 * Exposes whether automatic updates are enabled as a read-write flag kept in the injected data
 * container under the "AutoUpdateEnabled" key, with true passed as its default.
 */
using Foundation.Annotations;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Composition;
using System.ComponentModel.Composition;

namespace Suite.Service.Settings
{
    /// <summary>
    /// Defines settings of application update.
    /// </summary>
    [Export(typeof(IApplicationUpdateSettings))]
    internal class ApplicationUpdateSettings : IApplicationUpdateSettings
    {
        /// <summary>
        /// Holds no value of its own; both accessors go straight through this Valuable.
        /// </summary>
        private readonly Valuable<bool> _autoUpdateEnabled;

        /// <summary>
        /// Defines settings of application update.
        /// </summary>
        [ImportingConstructor]
        public ApplicationUpdateSettings(IDataContainer dataContainer)
        {
            Check.NotNull(dataContainer, nameof(dataContainer));

            _autoUpdateEnabled = dataContainer.CreateValuable(@"AutoUpdateEnabled", true);
        }

        /// <inheritdoc />
        public bool AutoUpdateEnabled
        {
            get
            {
                return _autoUpdateEnabled.Value;
            }

            set
            {
                // Nothing is cached here, so a later read returns whatever the Valuable holds
                // after this write.
                _autoUpdateEnabled.Value = value;
            }
        }
    }
}
