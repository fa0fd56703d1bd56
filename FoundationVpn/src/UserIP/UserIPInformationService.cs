using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Networking.Web;
using NLog;

namespace Foundation.Vpn.UserIP
{
    /// <summary>
    /// The user's public address as the address lookup services see it: looked up when the service
    /// starts and again each time the VPN connects or disconnects, from the first lookup service
    /// that answers. Until one answers it is an empty address.
    /// </summary>
    public sealed class UserIPInformationService : IUserIPInformationService, IInitializable, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IReadOnlyList<IIPInformationService> _lookupServices;
        private readonly IVpnStateInfo _vpnStateInfo;
        private readonly CancellationTokenSource _disposed = new CancellationTokenSource();
        private IIPInformation _userIPInformation = new EmptyIPInformation();

        public UserIPInformationService([NotNull] IEnumerable<IIPInformationService> lookupServices, [NotNull] IVpnStateInfo vpnStateInfo)
        {
            _lookupServices = Check.NotNull(lookupServices, nameof(lookupServices)).ToList();
            _vpnStateInfo = Check.NotNull(vpnStateInfo, nameof(vpnStateInfo));
        }

        public event ValueEventHandler<IIPInformation> UserIPInformationChanged;

        public IIPInformation UserIPInformation => Volatile.Read(ref _userIPInformation);

        public void Initialize()
        {
            _vpnStateInfo.StateChanged += OnVpnStateChanged;
            _ = LookUpAsync();
        }

        public void Dispose()
        {
            _vpnStateInfo.StateChanged -= OnVpnStateChanged;
            _disposed.Cancel();
            _disposed.Dispose();
        }

        private void OnVpnStateChanged(object sender, ValueEventArgs<VpnState> e)
        {
            if (e.Value == VpnState.Connected || e.Value == VpnState.Disconnected)
            {
                _ = LookUpAsync();
            }
        }

        private async Task LookUpAsync()
        {
            var token = _disposed.Token;
            foreach (var lookupService in _lookupServices)
            {
                try
                {
                    var information = await lookupService.GetIPInformationAsync(token).ConfigureAwait(false);
                    Volatile.Write(ref _userIPInformation, information);
                    UserIPInformationChanged.SafeEmit(this, information);
                    return;
                }
                catch (Exception exception) when (exception is IPInformationException || exception is OperationCanceledException)
                {
                    Logger.Debug(exception, "The public address lookup of {0} failed.", lookupService.GetType().Name);
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                }
            }
        }

        private sealed class EmptyIPInformation : IIPInformation
        {
            public IPAddress Address => IPAddress.None;

            public bool? IsConnected => null;

            public string InternetServiceProvider => string.Empty;

            public string CountryCode => string.Empty;

            public string CountryName => string.Empty;

            public string City => string.Empty;
        }
    }
}
