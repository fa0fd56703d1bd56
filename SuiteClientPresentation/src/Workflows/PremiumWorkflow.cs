using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Account;

namespace Suite.Client.Presentation.Workflows;

/// <summary>
/// Represents an <see cref="IWorkflow" /> that is only available to users with a premium subscription.
/// </summary>
public abstract class PremiumWorkflow : Workflow
{
    private readonly IAuthStateService authStateService;


    /// <summary>
    /// Initializes a new instance of the <see cref="PremiumWorkflow" /> class.
    /// </summary>
    /// <param name="regionLeasing">The <see cref="IRegionLeasing" /> to use.</param>
    /// <param name="authStateService">The <see cref="IAuthStateService" /> to use.</param>
    protected PremiumWorkflow(IRegionLeasing regionLeasing, IAuthStateService authStateService)
        : base(regionLeasing)
    {
        Check.NotNull(authStateService, nameof(authStateService));

        this.authStateService = authStateService;
    }

    /// <inheritdoc />
    protected override async Task<bool> CanRunAsync()
    {
        // The base check runs first, so a user who fails it never reaches the subscription lookup.
        bool isLoggedIn = await base.CanRunAsync().ConfigureAwait(false);
        // Requires both the base result and a premium subscription; either one being false makes
        // the workflow unavailable.
        return isLoggedIn && this.authStateService.AuthState.Subscription.IsPremium;
    }
}
