using Foundation.Annotations;
using Foundation.Rpc.Client;
using Suite.Client.Consent;
using Suite.Common.Communication.Queries;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Suite.Client.PrivacyPolicy;

/// <summary>
/// Describes the logic required to manage the presentation of Privacy Policy.
/// </summary>
/// <seealso cref="IPrivacypolicyPresenterService" />
/// <seealso cref="IDisposable" />
public sealed class PrivacyPolicyPresenterService : IPrivacypolicyPresenterService, IDisposable
{
	#region Method

	/// <inheritdoc />
	public async Task<bool> IsPrivacyPolicyDisplayRequired()
	{
		var installationInfo = await GetInstallationDateTimeAsync();

		// Consent is asked for only when the policy date is later than the install time and this
		// consent identity has not been recorded yet. Example: a policy dated 2023-9-8 against an
		// install on 2023-10-1 needs no prompt.
		if (IsPrivacyPolicyVersionNewerThanInstallTime(installationInfo) &&
			  !_userConsentHistorian.HasAcquired(_userConsentIdentity))
		{
			return true;
		}

		return false;
	}

	private bool IsPrivacyPolicyVersionNewerThanInstallTime(InstallationInfoResponse installationInfo)
		=> DateTime.Compare(DateTime.ParseExact(_privacypolicyVersionDateTime, "yyyy-M-d", CultureInfo.InvariantCulture),
		installationInfo.InstallationDateTime.DateTime.ToUniversalTime()) > 0;

	/// <inheritdoc />
	public void SaveUserConsent()
	{
		// Once recorded, no prompt is shown again until the consent identity changes.
		_userConsentHistorian.Acquired(_userConsentIdentity);
	}

	// Dispose does not have anything to release
	public void Dispose() { }

	async Task<InstallationInfoResponse> GetInstallationDateTimeAsync()
	{
		try
		{
			// A communication failure propagates to the caller, so IsPrivacyPolicyDisplayRequired
			// throws rather than returning false.
			return await _serviceManagement.RequestAsync(new InstallationInfoQuery()).ConfigureAwait(false);
		}
		catch (ServiceCommunicationException)
		{
			throw;
		}
	}

	#endregion

	#region Construction

	/// <summary>
	/// Initializes a new instance of the <see cref="PrivacyPolicyPresenterService"/> class.
	/// </summary>
	/// <param name="userConsentHistorian">Holds instance of user consent historian</param>
	/// <param name="serviceManagement">The service management to talk to the service.</param>
	/// <exception cref="ArgumentNullException"><paramref name="userConsentHistorian"/> can not be <see langword="null" />.</exception>
	public PrivacyPolicyPresenterService(IUserConsentHistorian userConsentHistorian, IServiceManagement serviceManagement)
	{
		// The format "yyyy-M-d" allows one-digit months and days; a value in any other format
		// makes the check throw FormatException.
		this._privacypolicyVersionDateTime = "2023-9-8";

		this._userConsentIdentity = UserConsentIdentity.Create("1.0.0");

		this._userConsentHistorian = Check.NotNull(userConsentHistorian, nameof(userConsentHistorian));

		this._serviceManagement = Check.NotNull(serviceManagement, nameof(serviceManagement));
	}

	private readonly string _privacypolicyVersionDateTime;
	private readonly IUserConsentHistorian _userConsentHistorian;
	private readonly IServiceManagement _serviceManagement;
	private readonly UserConsentIdentity _userConsentIdentity;

	#endregion
}
