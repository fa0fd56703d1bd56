/*
 * Carries the email and verification code to confirm, plus whether they came from a deep link;
 * VerificationDataAcceptor uses that flag to label its tracking. Clone copies all three values,
 * and Dispose does nothing because nothing is owned.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using System;

namespace Suite.Client.Presentation.Workflows.Main.Verification;

public sealed class VerificationData : IWorkflowOwnedData, IDisposable
{
	private readonly string _email;
	private readonly string _code;
	private readonly bool _isDeepLinkVerification;

	public VerificationData(string email, string code, bool isDeepLinkVerification = false)
	{
		Check.NotNull(email, nameof(email));
		Check.NotNull(code, nameof(code));

		_email = email;
		_code = code;
		_isDeepLinkVerification = isDeepLinkVerification;
	}

	public string Email => _email;

	public string Code => _code;

	public bool IsDeepLinkVerification => _isDeepLinkVerification;

	public object Clone() => new VerificationData(Email, Code, IsDeepLinkVerification);

	public void Dispose()
	{
	}
}
