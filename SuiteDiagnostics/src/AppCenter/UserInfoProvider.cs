/*
 * Reads the calling user's id and email from secure storage in the user data container, and takes
 * the admin flag straight from the caller identity. Each read walks users container → caller's
 * container → key, reopening both containers on every access.
 */
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.ErrorTracking;
using Foundation.Sdk;

namespace Suite.Diagnostics.AppCenter
{
	internal sealed class UserInfoProvider : IUserInfoProvider
	{
		#region Fields

		private readonly IDataContainerReader
			_dataContainer;

		private readonly ICallerIdentity
			_callerIdentity;

		#endregion

		#region Constructors

		public UserInfoProvider(
			IDataContainerCatalog dataContainerCatalog,
			ICallerIdentity callerIdentity)
		{
			Check.NotNull(dataContainerCatalog, nameof(dataContainerCatalog));
			Check.NotNull(callerIdentity, nameof(callerIdentity));

			// Only the user data container is kept from the catalog.
			_dataContainer = dataContainerCatalog.UserDataContainer;
			_callerIdentity = callerIdentity;
		}

		#endregion

		#region Interface IUserInfoProvider

		public string? UserId
		{
			get
			{
				return GetValue(DataConstants.DeviceUserIdKey);
			}
		}

		public string? UserEmail
		{
			get
			{
				return GetValue(DataConstants.UserEmailKey);
			}
		}

		public bool IsAdmin => _callerIdentity.IsAdmin;

		#endregion

		#region Auxiliary functions

		/// <summary>
		/// Returns string.Empty, never null, when the users container, the caller's entry or the
		/// key is missing, so callers cannot tell "absent" from "empty".
		/// </summary>
		private string GetValue(string key)
		{
			if (!_dataContainer.TryOpenReadOnly(DataConstants.UsersContainerName, out var container))
				return string.Empty;
			// A using declaration disposes the container at method exit, including after the early
			// return below.
			using var _ = container;

			if (!container.TryOpenReadOnly(_callerIdentity.Id, out var userContainer))
				return string.Empty;
			using var __ = userContainer;

			if (userContainer.TryReadSecure(key, out string value))
				return value;

			return string.Empty;
		}

		#endregion
	}
}
