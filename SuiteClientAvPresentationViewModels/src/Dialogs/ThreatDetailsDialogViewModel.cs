/*
 * Holds the read-only data for a threat details dialog. The constructor copies title, location and
 * description from the parameters and capitalizes the threat type for display. IsVirus and
 * IsSevere are computed once from that capitalized type. OK closes the dialog with false, and
 * Learn More opens a threat information page chosen by the title.
 */
using System.Globalization;

using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;

using Suite.Common.Browser;

namespace Suite.Client.Av.Presentation.ViewModels.Dialogs
{
	public class ThreatDetailsDialogViewModel : DialogViewModel, IThreatDetailsDialogViewModel
	{
		private readonly string title;
		private readonly string type;
		private readonly bool isVirus;
		private readonly bool isSevere;
		private readonly string location;
		private readonly string description;
		private readonly IPresentationCommand okCommand;
		private readonly IPresentationCommand learnMoreCommand;

		public ThreatDetailsDialogViewModel(
			CustomThreatDetailsDialogParameters parameters,
			IExternalUrlsSource externalUrlsSource,
			IBrowserService browserService)
		{
			Check.NotNull(parameters, nameof(parameters));
			Check.NotNull(externalUrlsSource, nameof(externalUrlsSource));
			Check.NotNull(browserService, nameof(browserService));

			this.title = parameters.Title;
			// A type of "trojan" is shown as "Trojan". A null or empty type throws here, because
			// its first character is indexed.
			this.type = ThreatTypeToUserFriendlyString(parameters.Type);
			// The helpers receive the capitalized display string, not the raw parameter value.
			this.isVirus = Suite.Client.Av.Helpers.ThreatTypeHelper.IsVirus(this.Type);
			this.isSevere = Suite.Client.Av.Helpers.ThreatTypeHelper.IsSevere(this.Type);
			this.location = parameters.Location;
			this.description = parameters.Description;
			this.okCommand = new DelegateCommand(() => this.Close(false));
			// The URL is built from Title each time the command runs.
			this.learnMoreCommand = new DelegateCommand(() => browserService.OpenUrl(externalUrlsSource.GetThreatInformationUrl(this.Title)));
		}

		public string Title
		{
			get
			{
				return this.title;
			}
		}

		public string Type
		{
			get
			{
				return this.type;
			}
		}

		public bool IsVirus
		{
			get
			{
				return this.isVirus;
			}
		}

		public bool IsSevere
		{
			get
			{
				return this.isSevere;
			}
		}

		public string Location
		{
			get
			{
				return this.location;
			}
		}

		public string Description
		{
			get
			{
				return this.description;
			}
		}

		public IPresentationCommand OkCommand
		{
			get
			{
				return this.okCommand;
			}
		}

		public IPresentationCommand LearnMoreCommand
		{
			get
			{
				return this.learnMoreCommand;
			}
		}

		private static string ThreatTypeToUserFriendlyString(string type)
		{
			// Only the first character is upper-cased, using the current culture. The rest of the
			// string is kept as given.
			return char.ToUpper(type[0], CultureInfo.CurrentCulture) + type.Substring(1);
		}
	}
}
