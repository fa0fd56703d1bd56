using Foundation.Rpc;
using System.Net.Http;
using System.Security;
 

namespace Foundation.Auth
{
    /// <summary>
    /// Account state returned by sign-in, e-mail confirmation and token refresh; every member is
    /// settable.
    /// </summary>
    public interface IAccountInfo
    {
        SessionTokens Tokens { get; set; }
        ISubscription Subscription { get; set; }
        Cohort Cohort { get; set; }

        bool OneTimePayment { get; set; }
    }

    /// <summary>
    /// Unknown is the first member, so it is the default value of an unset Cohort.
    /// </summary>
    public enum Cohort
    {
        Unknown, KL, Tornetor,

        /// <summary>
        /// No cohort: the same value as Unknown.
        /// </summary>
        None = Unknown,

        /// <summary>
        /// A free user, in no paid cohort: the same value as Unknown.
        /// </summary>
        Free = Unknown
    }
}
