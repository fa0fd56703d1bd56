using Foundation.Annotations;
using Foundation.Common;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Common.Account;

namespace Suite.Client.Presentation.ViewModels;

/// <summary>
///     A view model which manages the functionality of the footer view.
/// </summary>
/// <seealso cref="Foundation.Sdk.Presentation.ViewModels.ViewModel" />
/// <seealso cref="IFooterViewModel" />
internal sealed class FooterViewModel : ViewModel, IFooterViewModel
{
    private readonly IPartnerInfoService _partnerInfoService;

    private SuitePartner _partner;

    /// <summary>
    ///     Initializes a new instance of the <see cref="FooterViewModel"/> class.
    /// </summary>
    /// <param name="partnerInfoService">
    ///     Service for retrieving information about partner and toolbar.
    /// </param>
    public FooterViewModel(IPartnerInfoService partnerInfoService)
    {
        Check.NotNull(partnerInfoService, nameof(partnerInfoService));

        _partnerInfoService = partnerInfoService;
    }

    /* ==================== Properties ==================== */

    /// <summary>
    ///     Gets or sets the partner that is currently set.
    /// </summary>
    public SuitePartner Partner
    {
        get => _partner;
        private set => SetProperty(ref _partner, value);
    }

    /* ==================== Protected methods ==================== */

    /// <inheritdoc />
    protected override void OnInitialize()
    {
        // The current partner is applied before subscribing so the footer is filled at once; a
        // change raised before subscription would otherwise be missed only if it came between
        // these lines.
        OnPartnerChanged(_partnerInfoService.Partner);
        _partnerInfoService.PartnerChanged += OnPartnerChanged;
    }

    /// <inheritdoc />
    protected override void OnCleanup()
    {
        // Unsubscribing here releases the service's reference to this view model, pairing with the
        // subscription made in initialization.
        _partnerInfoService.PartnerChanged -= OnPartnerChanged;
    }

    /* ==================== Event Handlers ==================== */

    private void OnPartnerChanged(object _, ValueEventArgs<SuitePartner> e)
    {
        // The event handler only unwraps the value so that initialization and change events share
        // one assignment path.
        OnPartnerChanged(e.Value);
    }

    private void OnPartnerChanged(SuitePartner partner)
    {
        Partner = partner;
    }
}
