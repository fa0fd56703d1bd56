/*
 * Relays update wall changes from the update wall configuration to this service's own subscribers.
 * Initialize subscribes to UpdateWallChanged and Dispose unsubscribes, so changes are forwarded
 * only between those two calls. A change whose value is null is dropped. Otherwise its array is
 * raised again as UpdateWallRequested, with this service as the sender. TryGetUpdateWallAsync asks
 * the configuration directly for the current walls.
 */
using System;
using Foundation.Common;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Promotions;
using Foundation.Promotions.Configuration;
using System.Threading.Tasks;

namespace Suite.Client.Update
{
    internal sealed class UpdateWallService : IUpdateWallService, IInitializable
    {
        private readonly IUpdateWallConfiguration _updateWallConfiguration;

        public UpdateWallService (IUpdateWallConfiguration updateWallConfiguration)
        {
            Check.NotNull (updateWallConfiguration, nameof (updateWallConfiguration));

            _updateWallConfiguration = updateWallConfiguration;
        }

        public void Initialize ()
        {
            _updateWallConfiguration.UpdateWallChanged += OnUpdateWallChanged;
        }

        public void Dispose ()
        {
            _updateWallConfiguration.UpdateWallChanged -= OnUpdateWallChanged;
        }

        #region Event handling

        private void OnUpdateWallChanged (object sender, ValueEventArgs<UpdateWall[]> e)
        {
            // Because a null array is not forwarded, UpdateWallRequested handlers never receive a
            // null Value from this path.
            if (e.Value != null)
            {
                UpdateWallRequested?.Invoke (this, new ValueEventArgs<UpdateWall[]> (e.Value));
            }
        }

        #endregion

        #region IUpdateWallService

        public event EventHandler<ValueEventArgs<UpdateWall[]>>? UpdateWallRequested;

        public async Task<UpdateWall[]> TryGetUpdateWallAsync ()
        {
            return await _updateWallConfiguration.GetUpdateWallAsync ().ConfigureAwait (false);
        }

        #endregion
    }
}
