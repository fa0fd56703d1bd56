/*
 * Adapts the general user-info provider to the AppCenter-specific interface, exposing only its
 * user id.
 */
using Foundation.Annotations;
using Foundation.ErrorTracking;
using Foundation.ErrorTracking.AppCenter;

namespace Suite.Diagnostics.AppCenter
{
	internal class AppCenterUserInfoProvider : IAppCenterUserInfoProvider
	{
		#region Fields

		private readonly IUserInfoProvider
			_userInfoProvider;

		#endregion

		#region Constructors

		public AppCenterUserInfoProvider(
			IUserInfoProvider userInfoProvider)
		{
			Check.NotNull(userInfoProvider, nameof(userInfoProvider));

			_userInfoProvider = userInfoProvider;
		}

		#endregion

		#region Interface IAppCenterUserInfoProvider

		/// <summary>
		/// Delegates on every get rather than caching, so a changed id shows up on the next read.
		/// </summary>
		public string? UserId => _userInfoProvider.UserId;

		#endregion
	}
}
