/*
 * Computes a partner flag from the partner identifiers in the current auth state's subscription
 * and raises PartnerChanged each time it is recomputed. Initialize registers for auth-state value
 * changes, keeps that registration in the bag so Dispose ends it, then computes once from the
 * current value. Every recomputation runs through RefreshPartner and the Partner setter. Until
 * Initialize runs, Partner holds the default SuitePartner value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Composition;

namespace Suite.Common.Account;

internal sealed class PartnerInfoService : IPartnerInfoService, IInitializable, IDisposable
{
    private readonly IAuthTokenDetailsProvider _tokenDetailsProvider;
    /// <summary>
    /// Holds the registration made in Initialize; disposing the bag stops further refreshes.
    /// </summary>
    private readonly DisposableBag _disposableBag = new(1);
    private readonly IValueProvider<AuthState> _authStateValueProvider;
    private SuitePartner _partner;

    public PartnerInfoService(IValueProviderCatalog valueProviderCatalog, IAuthTokenDetailsProvider tokenDetailsProvider)
    {
        Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
        Check.NotNull(tokenDetailsProvider, nameof(tokenDetailsProvider));

        _tokenDetailsProvider = tokenDetailsProvider;
        _authStateValueProvider = valueProviderCatalog.Get(AuthState.Key, AuthState.Unauthorized);
    }

    public event EventHandler<ValueEventArgs<SuitePartner>>? PartnerChanged;

    public SuitePartner Partner
    {
        get => _partner;
        // The event fires on every assignment, even when the value is unchanged, and runs on the
        // thread that made the assignment.
        private set
        {
            _partner = value;
            PartnerChanged?.Invoke(this, new ValueEventArgs<SuitePartner>(value));
        }
    }

    public void Initialize()
    {
        // Registering before reading the current value means a change in between is not lost. If
        // registration fails, the partner is computed only once below.
        if (_authStateValueProvider.TryObserveValueChanged(Auth_TokenDetailsProvider_TokenDetailsChanged, out var obs))
        {
            _disposableBag.Add(obs);
        }
        RefreshPartner(_authStateValueProvider.Value);
    }

    public void Dispose()
    {
        _disposableBag.Dispose();
    }

    /// <summary>
    /// A case-insensitive membership test for one fixed identifier. For example, ["Other",
    /// "COM.KOLIDE.PARTNER.LUMEN"] yields Lumen. Any other entries are ignored, and an empty list
    /// yields None.
    /// </summary>
    private static SuitePartner OnlyLumenPartner(IEnumerable<string> partners) => partners.Contains("com.kolide.partner.lumen", StringComparer.InvariantCultureIgnoreCase) ? SuitePartner.Lumen : SuitePartner.None;

    private void Auth_TokenDetailsProvider_TokenDetailsChanged(object? sender, ValueEventArgs<AuthState> e)
    {
        RefreshPartner(e.Value);
    }

    private void RefreshPartner(AuthState authState)
    {
        var partners = authState.Subscription.Partners;
        Partner = OnlyLumenPartner(partners);
    }
}
