/*
 * Keeps the set of consent identities the user has acquired, loads it from the data container once
 * in Initialize and writes the whole set back under the same "AcquiredConsents" key whenever
 * Acquired or Reset changes it. HasAcquired answers from the in-memory set. Acquired and Reset
 * raise UserConsentChanged only when the set really changed. After construction, Initialize is the
 * only method that touches the set without going through WithConsentsLock.
 * UserConsentIdentity.Empty is treated as always acquired and cannot be added or reset.
 */
using System;
using System.Collections.Generic;

using Foundation;
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Composition;

using Microsoft.Extensions.Logging;

using Suite.Client.Consent;

namespace Suite.Client.Consent
{
    /// <summary>
    /// Provides the implementation of the <see cref="IUserConsentHistorian"/> interface.
    /// </summary>
    internal sealed class UserConsentHistorian : IUserConsentHistorian, IInitializable
    {
        private readonly IDataContainer _dataContainer;
        private readonly ILogger<UserConsentHistorian> _logger;
        /// <summary>
        /// Identities currently acquired; as a HashSet it holds each identity at most once.
        /// </summary>
        private readonly HashSet<UserConsentIdentity> _acquiredConsents;
        /// <summary>
        /// Private lock object used by both WithConsentsLock overloads to serialize access to the
        /// set.
        /// </summary>
        private readonly object _acquiredConsentsSync;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserConsentHistorian"/> class.
        /// </summary>
        /// <param name="dataContainer">The data container to use for storage.</param>
        public UserConsentHistorian(IDataContainer dataContainer, ILogger<UserConsentHistorian> logger)
        {
            _ = Check.NotNull(dataContainer, nameof(dataContainer));
            _ = Check.NotNull(logger, nameof(logger));

            _dataContainer = dataContainer;
            _logger = logger;

            _acquiredConsents = [];
            _acquiredConsentsSync = new object();
        }
    
        public event EventHandler<UserConsentChangedEventArgs> UserConsentChanged;

        public void Initialize()
        {
            // If nothing is stored under the key or the read fails, the set stays empty and every
            // non-empty identity reports as not acquired.
            if (_dataContainer.TryReadAny("AcquiredConsents", out ICollection<UserConsentIdentity> acquiredConsents))
            {
                foreach (UserConsentIdentity consentIdentity in acquiredConsents)
                {
                    // Entries already in the set, including repeats in the stored collection, are
                    // silently dropped by HashSet.Add.
                    _ = _acquiredConsents.Add(consentIdentity);
                }
            }
        }

        public bool HasAcquired(UserConsentIdentity consentIdentity)
        {
            _ = Check.NotNull(consentIdentity, nameof(consentIdentity));

            // Empty counts as acquired without taking the lock. Because it is a record, any
            // identity equal to Empty gets the same answer.
            bool acquired = consentIdentity == UserConsentIdentity.Empty || WithConsentsLock(c => c.Contains(consentIdentity));

            _logger.LogTrace("{Member} consent {identity} = {acquired}", nameof(HasAcquired), consentIdentity, acquired);

            return acquired;
        }

        public void Acquired(UserConsentIdentity consentIdentity)
        {
            _ = Check.NotNull(consentIdentity, nameof(consentIdentity));

            _logger.LogTrace("{Member}({consent})", nameof(Acquired), consentIdentity);

            if (consentIdentity == UserConsentIdentity.Empty)
            {
                return;
            }

            WithConsentsLock(c =>
                {
                    // Add returns false when the identity is already present, so a repeated
                    // Acquired neither rewrites storage nor raises the event.
                    if (c.Add(consentIdentity))
                    {
                        // The whole set is persisted, not just the new entry. The write result is
                        // ignored, so the in-memory change and the event go ahead even if the
                        // write fails.
                        _ = _dataContainer.TryWriteAny("AcquiredConsents", _acquiredConsents);

                        // Raised while the lock is held: other threads calling this class wait
                        // until handlers return. Calls from a handler on the same thread re-enter,
                        // because C# locks are reentrant.
                        UserConsentChanged?.Invoke(this, new UserConsentChangedEventArgs(consentIdentity, true));
                    }
                });
        }

        public void Reset(UserConsentIdentity consentIdentity)
        {
            _ = Check.NotNull(consentIdentity, nameof(consentIdentity));

            _logger.LogTrace("{Member}({consent})", nameof(Reset), consentIdentity);

            if (consentIdentity == UserConsentIdentity.Empty)
            {
                return;
            }

            WithConsentsLock(c =>
                {
                    // Remove returns false for an identity that was not acquired, so no write and
                    // no event happen.
                    if (c.Remove(consentIdentity))
                    {
                        _ = _dataContainer.TryWriteAny("AcquiredConsents", _acquiredConsents);

                        UserConsentChanged?.Invoke(this, new UserConsentChangedEventArgs(consentIdentity, false));
                    }
                });
        }

        #region Implementation

        /// <summary>
        /// Runs the action on the set while holding the lock; the generic overload below does the
        /// same but returns the function's result.
        /// </summary>
        void WithConsentsLock(Action<HashSet<UserConsentIdentity>> action)
        {
            lock (_acquiredConsentsSync)
            {
                action(_acquiredConsents);
            }
        }

        TResult WithConsentsLock<TResult>(Func<HashSet<UserConsentIdentity>, TResult> function)
        {
            lock (_acquiredConsentsSync)
            {
                return function(_acquiredConsents);
            }
        }

        #endregion
    }
}
