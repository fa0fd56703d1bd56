using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Foundation.Auth
{
	/// <summary>
	/// Provides access to Elite and Auth Tokens
	/// </summary>
	[DataContract]
	public sealed record SessionTokens
	{
		/// <summary>
		/// A shared sentinel in which all three tokens are AuthToken.Invalid, so details lookups
		/// through the decorator return defaults for any of them.
		/// </summary>
		public static readonly SessionTokens Invalid = new(
			eliteToken: AuthToken.Invalid,
			accessToken: AuthToken.Invalid,
			refreshToken: AuthToken.Invalid);

		/// <summary>
		/// Create the Session tokens with the specified Elite and Auth tokens.
		/// </summary>
		/// <param name="eliteToken">The Elite token.</param>
		/// <param name="accessToken">The Access token.</param>
		/// <param name="refreshToken">The Refresh token.</param>
		public SessionTokens(IAuthToken eliteToken, IAuthToken accessToken, IAuthToken refreshToken)
		{
			// Arguments are stored as given without null checks; use Invalid rather than null for
			// an absent token.
			EliteToken = eliteToken;
			AccessToken = accessToken;
			RefreshToken = refreshToken;
		}

		/// <summary>
		/// The Elite token associated to the supplied Auth Token.
		/// </summary>
		[DataMember]
		[JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
		public IAuthToken EliteToken { get; init; }

		/// <summary>
		/// The Auth token.
		/// </summary>
		[DataMember]
		[JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
		public IAuthToken AccessToken { get; init; }

		/// <summary>
		/// The Refresh token to refresh the Access token.
		/// </summary>
		[DataMember]
		[JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
		public IAuthToken RefreshToken { get; init; }
	}
}
