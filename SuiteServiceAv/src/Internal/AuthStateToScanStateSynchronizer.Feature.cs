using Foundation.Sdk.Features;
using Suite.Common.Av.Configuration;

namespace Suite.Service.Av.Internal
{
    internal sealed partial class AuthStateToScanStateSynchronizer
    {
        /// <summary>
        /// A change of the antivirus feature pauses or resumes the scan on the pool, so the
        /// notifier does not wait for the engine.
        /// </summary>
        private void OnFeatureChanged(object? sender, FeatureChangedEventArgs e)
        {
            if (e.FeatureKey != AvFeatureKeys.Av)
            {
                return;
            }

            lock (_disposeSync)
            {
                if (!_disposed)
                {
                    _taskPool.AddTask(SynchronizeScanStateAsync(e));
                }
            }
        }
    }
}
