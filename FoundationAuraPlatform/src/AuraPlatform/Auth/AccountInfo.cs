/*
 * Account state for a session: a new instance starts with invalid session tokens, no subscription,
 * a default cohort and no one-time payment.
 */
namespace Foundation.AuraPlatform.Auth;
using global::Foundation.Auth;

public class AccountInfo : IAccountInfo
{
    public AccountInfo()
    {
        Subscription = null;
        Cohort = default;
        Tokens = SessionTokens.Invalid;
        OneTimePayment = false;
    }

    public SessionTokens Tokens { get; set; }

    public ISubscription? Subscription { get; set; }

    public Cohort Cohort { get; set; }

    public bool OneTimePayment { get; set; }
}
