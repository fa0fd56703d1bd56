using System;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Common.Security;
using Newtonsoft.Json;

namespace Foundation.Common.Data
{
    /// <summary>
    /// Represents the snapshot of an object.
    /// </summary>
    public class Snapshot
    {
        #region Fields

        /// <summary>
        /// The state provider.
        /// </summary>
        private readonly Func<object> _stateProvider;

        /// <summary>
        /// The snapshot.
        /// </summary>
        private Hash160 _snapshot;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="Snapshot" /> class.
        /// </summary>
        /// <param name="stateProvider">The state provider. Must be not null.</param>
        public Snapshot(Func<object> stateProvider)
        {
            // The provider is stored rather than called. The state is read only when a snapshot is
            // taken or compared.
            _stateProvider = Check.NotNull(stateProvider, nameof(stateProvider));
        }

        #endregion

        #region Instance Properties

        /// <summary>
        /// Gets an indication whether the state (or <i>data</i>) provided by the state (or <i>data</i>) provider has changed
        /// in comparison to the snapshot.
        /// </summary>
        public bool IsChanged => _snapshot != GetSnapshot();

        #endregion

        #region Methods: Public

        /// <summary>
        /// Takes a snapshot of the current state (or <i>data</i>) provided by the state (or <i>data</i>) provider.
        /// </summary>
        public void TakeSnapshot()
        {
            // This replaces the previous snapshot, so IsChanged then compares against the current
            // state.
            _snapshot = GetSnapshot();
        }

        #endregion

        #region Methods: Private

        private Hash160 GetSnapshot()
        {
            return HashHelper.GetHash(_stateProvider());
        }

        #endregion
    }
}
