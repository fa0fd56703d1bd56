namespace Suite.Diagnostics
{
	using System.Security.Principal;
	using Foundation.Composition;

	/// <summary>
	/// Caller's identity. Identity contains the Id by which caller can be identified. Identity also has other properties associated with the Id.
	/// </summary>
	public sealed class CallerIdentity : ICallerIdentity, IInitializable
	{
		/// <inheritdoc />
		public string Id { get; private set; } = string.Empty;

		/// <inheritdoc />
		public bool IsAdmin { get; private set; }

		/// <inheritdoc />
		public void Initialize()
		{
			// The SID and the role check are both read inside the using block, before the identity
			// is disposed.
			using (var identity = WindowsIdentity.GetCurrent())
			{
				// Mono has no SID for the current user: off Windows the id is the user's name.
				this.Id = System.Environment.OSVersion.Platform != System.PlatformID.Win32NT ? identity.Name : identity.User.Value;
				// This checks membership in the token's groups, so a process without elevation can
				// report false for an administrator account.
				this.IsAdmin = new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
			}
		}
	}
}
