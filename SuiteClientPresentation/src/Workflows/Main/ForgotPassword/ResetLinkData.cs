/*
 * Carries the email a reset link went to, plus a flag for whether verification came through a deep
 * link. Both values are fixed at construction, and the clone copies both, so there is nothing to
 * release.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using System;

namespace Suite.Client.Presentation.Workflows.Main.ForgotPassword;

public sealed class ResetLinkData : IWorkflowOwnedData, IDisposable
{
	private readonly string _email;
	private readonly bool _isDeepLinkVerification;

	public ResetLinkData(string email, bool isDeepLinkVerification = false)
	{
		Check.NotNull(email, nameof(email));

		_email = email;
		_isDeepLinkVerification = isDeepLinkVerification;
	}

	public string Email => _email;

	public bool IsDeepLinkVerification => _isDeepLinkVerification;

	public void Dispose() { }

	object IWorkflowOwnedData.Clone() => new ResetLinkData(Email, IsDeepLinkVerification);
}
