/*
 * Carries the email address entered for a password reset through the workflow. It owns nothing
 * that needs releasing, and its clone copies the same email.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using System;
using System.Security;

namespace Suite.Client.Presentation.Workflows.Main.ForgotPassword;

public sealed class ForgotPasswordData : IWorkflowOwnedData, IDisposable
{
	private readonly string _email;

	public ForgotPasswordData(string email)
	{
		Check.NotNull(email, nameof(email));

		_email = email;
	}

	public string Email => _email;

	public void Dispose() { }

	object IWorkflowOwnedData.Clone() => new ForgotPasswordData(Email);
}
