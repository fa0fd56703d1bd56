/*
 * Subscription state from the Elite backend: an expiry in Unix seconds and an active flag,
 * defaulting to zero and inactive.
 */
using System;

namespace Foundation.AuraPlatform.Auth.Elite
{
    public class EliteSubscription
    {
        public EliteSubscription()
        {
            ExpTime = 0;
            IsActive = false;
        }
        public UInt64 ExpTime
        {
            get; set;
        }
        public Boolean IsActive
        {
            get; set;
        }
    }
}
