/*
 * Holds the user's current IP information and a location text built from it, fed by an injected
 * service. Initialize takes the service's present value and subscribes to its change event. Each
 * event replaces IPInformation and then announces Location, which has no setter of its own.
 * Dispose removes the handler, and calling Initialize twice would attach it twice.
 */
using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Networking.Web;
using Suite.Client.Vpn.UserIP;
using Suite.Common.Vpn;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    internal sealed class UserIPInfoObservable : NotifyPropertyChanged, IInitializable, IDisposable
    {
        private readonly IUserIPInformationService userIPInformationService;
        private IIPInformation ipInformation;
        private string location;

        public UserIPInfoObservable([NotNull] IUserIPInformationService userIPInformationService)
        {
            // Starts from the Empty value, so IPInformation holds a value even before Initialize
            // runs.
            ipInformation = Suite.Common.Vpn.IPInformation.Empty;
            Check.NotNull(userIPInformationService, nameof(userIPInformationService));
            this.userIPInformationService = userIPInformationService;
        }

        public IIPInformation IPInformation
        {
            get { return ipInformation; }
            private set { SetProperty(ref ipInformation, value); }
        }

        public string Location
        {
            get
            {
                // With no country name, the cached text from an earlier call is returned, and that
                // text is null until a country has been seen.
                if (!string.IsNullOrEmpty(IPInformation.CountryName))
                {
                    if (!string.IsNullOrEmpty(IPInformation.City))
                    {
                        // For example, City "Oslo" and CountryName "Norway" give "Oslo, Norway".
                        location = IPInformation.City + "," + "\u0020" + IPInformation.CountryName;
                    }
                    else
                    {
                        location = IPInformation.CountryName;
                    }
                }

                return location;
            }
        }

        public void Initialize()
        {
            // Assigned to the field, not the property, so no change is raised for this first
            // value; nor is a change of the Location text announced here.
            ipInformation = userIPInformationService.UserIPInformation;
            userIPInformationService.UserIPInformationChanged += UserIPInfoChanged;
        }

        public void Dispose()
        {
            userIPInformationService.UserIPInformationChanged -= UserIPInfoChanged;
        }

        private void UserIPInfoChanged(object sender, ValueEventArgs<IIPInformation> e)
        {
            IPInformation = e.Value;
            // Location is derived, so its change is raised by hand once IPInformation holds the
            // new value.
            RaisePropertyChanged(nameof(Location));
        }
    }
}
