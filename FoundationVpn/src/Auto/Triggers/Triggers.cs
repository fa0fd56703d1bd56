using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;

namespace Foundation.Vpn.Auto.Triggers
{
    /// <summary>
    /// What made an automatic connect or disconnect be considered.
    /// </summary>
    public enum VpnAutoConnectDisconnectTriggerSource
    {
        ServiceCretated,
        ApplicationStart,
        ApplicationUpdated,
        ResumeFromSleep,
        NewIPAddress,
        WifiVisible,
        WifiChanged,
        WifiSecuredTransition,
        SecureUnsafeHotspotsChanged
    }

    public sealed class TriggerConnectDisconnectEventArgs : EventArgs
    {
        public TriggerConnectDisconnectEventArgs(VpnAutoConnectDisconnectTriggerSource source)
        {
            Source = source;
        }

        public VpnAutoConnectDisconnectTriggerSource Source { get; }
    }

    /// <summary>
    /// Raises TriggerAutoConnectDisconnect when something happens that may call for connecting or
    /// disconnecting.
    /// </summary>
    public interface IVpnAutoConnectDisconnectTrigger
    {
        event EventHandler<TriggerConnectDisconnectEventArgs> TriggerAutoConnectDisconnect;

        void Initialize();

        void Cleanup();
    }

    /// <summary>
    /// A trigger that fires when a bool value changes; Valuable must be set before Initialize.
    /// </summary>
    public abstract class BoolValuableChangedTrigger : IVpnAutoConnectDisconnectTrigger
    {
        private IValuable<Bool> subscribed;

        public event EventHandler<TriggerConnectDisconnectEventArgs> TriggerAutoConnectDisconnect;

        public IValuable<Bool> Valuable { get; set; }

        protected abstract VpnAutoConnectDisconnectTriggerSource TriggerSource { get; }

        public void Initialize()
        {
            subscribed = Check.NotNull(Valuable, nameof(Valuable));
            subscribed.ValueChanged += OnValueChanged;
        }

        public void Cleanup()
        {
            if (subscribed != null)
            {
                subscribed.ValueChanged -= OnValueChanged;
                subscribed = null;
            }
        }

        private void OnValueChanged(object sender, ValueEventArgs<Bool> e)
        {
            TriggerAutoConnectDisconnect?.Invoke(this, new TriggerConnectDisconnectEventArgs(TriggerSource));
        }
    }
}
