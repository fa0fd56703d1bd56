/*
 * Holds the email and password for a sign-in attempt and owns the password. Dispose disposes the
 * SecureString the instance was given, including the empty one that the email-only constructor
 * creates.
 */
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using System;
using System.Security;

namespace Suite.Client.Presentation.Workflows.Main.Login;

public sealed class LoginData : IWorkflowOwnedData, IDisposable
{
	private readonly string _email;
	private readonly SecureString _password;

	public LoginData(string email, SecureString password)
	{
		Check.NotNull(email, nameof(email));
		Check.NotNull(password, nameof(password));

		_email = email;
		_password = password;
	}

	/// <summary>
	/// Login data with the email only, to prefill the login page; the password is empty.
	/// </summary>
	public LoginData(string email)
		: this(email, new SecureString())
	{
	}

	public string Email => _email;

	public SecureString Password => _password;

	public void Dispose() => _password.Dispose();

	/// <summary>
	/// The clone gets a copy from CopyAsReadOnly rather than _password itself, because each
	/// instance disposes its own password.
	/// </summary>
	object IWorkflowOwnedData.Clone() => new LoginData(Email, _password.CopyAsReadOnly());
}
