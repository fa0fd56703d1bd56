using System;

using Foundation.Annotations;

namespace Suite.Client.Consent
{
    /// <summary>
    /// Provides data for a <see cref="IUserConsentHistorian.UserConsentChanged"/> event.
    /// </summary>
    public class UserConsentChangedEventArgs : EventArgs
    {
        private readonly UserConsentIdentity _consentIdentity;
        /// <summary>
        /// True when the consent was granted, false when it was withdrawn.
        /// </summary>
        private readonly bool _isAcquired;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserConsentChangedEventArgs"/> class.
        /// </summary>
        /// <param name="consentIdentity">The consent identity.</param>
        /// <param name="isAcquired">The aquired state of the consent.</param>
        public UserConsentChangedEventArgs(UserConsentIdentity consentIdentity, bool isAcquired)
        {
            // The identity is stored as given; no null check is made here.
            _consentIdentity = consentIdentity;
            _isAcquired = isAcquired;
        }

        #region Properties

        /// <summary>
        /// Gets the consent identity.
        /// </summary>
        public UserConsentIdentity ConsentIdentity => _consentIdentity;

        /// <summary>
        /// Gets a value indicating whether the user has a consent.
        /// </summary>
        public bool IsAcquired => _isAcquired;

        #endregion
    }
}
