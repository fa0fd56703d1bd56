/*
 * Wraps one VPN location for display, deriving its name, country code, country name and
 * sublocation flag from the location code once at construction. Connecting is delegated: the
 * command passes this item to a callback supplied by the owner, which decides how to connect.
 * IsConnected is never set here and is left for the owner to update.
 */
using System;
using System.Threading.Tasks;
using Foundation.Vpn;
using Suite.Client.Vpn.Presentation.Converters;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    [NonComposable]
    internal sealed class VpnLocationItemViewModel : ViewModel, IVpnLocationItemViewModel
    {
        private readonly Func<VpnLocationItemViewModel, Task> _connectAction;
        private string _code;
        private string _name;
        private string _countryCode;
        private string _countryName;
        private bool _isSublocation;
        private bool _isConnected;
        private readonly IPresentationCommand _connectCommand;

        public VpnLocationItemViewModel(VpnLocation location, Func<VpnLocationItemViewModel, Task> connectAction)
        {
            // The backing strings are non-null before the property setters below run.
            _code = string.Empty;
            _name = string.Empty;
            _countryCode = string.Empty;
            _countryName = string.Empty;

            _connectAction = connectAction;

            Code = location.Code;
            Name = CountryCodeDescriptionConverter.Convert(location.Code);
            // Relies on Code already being set. The country code is its first two characters:
            // "USCA" gives "US", "US" gives "US", and a one-character code gives an empty string.
            CountryCode = Code.Length > 1 ? Code.Substring(0, 2) : string.Empty;
            CountryName = CountryCodeDescriptionConverter.Convert(CountryCode);
            // True whenever the code differs from its country code. "USCA" gives true and "US"
            // gives false, while a one-character code also gives true because it differs from the
            // empty country code.
            IsSublocation = Code != CountryCode;

            _connectCommand = new DelegateCommand(Connect);
        }
        
        public IPresentationCommand ConnectCommand => _connectCommand;


        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string CountryCode
        {
            get => _countryCode;
            set => SetProperty(ref _countryCode, value);
        }
        
        public string CountryName
        {
            get => _countryName;
            set => SetProperty(ref _countryName, value);
        }

        public bool IsSublocation
        {
            get => _isSublocation;
            set => SetProperty(ref _isSublocation, value);
        }
        
        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        private void Connect()
        {
            // Passes this item so the owner's callback knows which location to connect to.
            _connectAction(this);
        }
    }
}
