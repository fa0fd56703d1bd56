/*
 * Holds the account state the Elite backend returns: a login name, three unsigned DevMax counters,
 * an anonymity flag, and nested token, subscription and cohort objects. The constructors give
 * every property a non-null default, so a new status is anonymous with zeroed counters and all
 * cohort flags off.
 */
using System;

namespace Foundation.AuraPlatform.Auth.Elite
{
    /// <summary>
    /// The auth adapter maps these flags to one cohort, with KL taking precedence over Tornetor.
    /// OneTime is copied separately into the account's one-time payment flag.
    /// </summary>
    public class EliteCohorts
    {
        public EliteCohorts()
        {
            KL = false;
            Tornetor = false;
            OneTime = false;
        }
        public Boolean KL
        {
            get; set;
        }
        public Boolean Tornetor
        {
            get; set;
        }
        public bool OneTime
        {
            get; set;
        }
    }
    public class EliteStatus
    {
        public EliteStatus()
        {
            Login = string.Empty;
            DevMax = 0;
            DevMaxPremium = 0;
            DevMaxUsed = 0;
            IsAnonymous = true;
            Tokens = new EliteTokens();
            Subscription = new EliteSubscription();
            Cohorts = new EliteCohorts();
        }
        public EliteTokens Tokens
        {
            get; set;
        }
        public EliteSubscription Subscription
        {
            get; set;
        }
        public EliteCohorts Cohorts
        {
            get; set;
        }
        public String Login
        {
            get; set;
        }
        public UInt32 DevMax
        {
            get; set;
        }
        public UInt32 DevMaxPremium
        {
            get; set;
        }
        public UInt32 DevMaxUsed
        {
            get; set;
        }
        public Boolean IsAnonymous
        {
            get; set;
        }
    }
}
