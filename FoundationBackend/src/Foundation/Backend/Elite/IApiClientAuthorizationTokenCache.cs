using Foundation.Common.Data;

namespace Foundation.Backend.Elite
{
	/// <summary>
	/// Holds the authorization token; Reset returns the cache to its initial state.
	/// </summary>
	public interface IApiClientAuthorizationTokenCache
	{
        /// <summary>
        /// Gets the current authorization token.
        /// </summary>
        IValuable<string> AuthorizationToken { get; }
        /// <summary>
        /// Resets the Authorization Token cache to its initial state.
        /// </summary>
        void Reset();
    }
}
