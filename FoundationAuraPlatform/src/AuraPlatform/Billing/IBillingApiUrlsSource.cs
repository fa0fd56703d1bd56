namespace Foundation.AuraPlatform.Billing;

/// <summary>
/// Gives the address of each call of the billing service.
/// </summary>
public interface IBillingApiUrlsSource
{
    Task<Uri> GetSubscriptionListUrlAsync();

    Task<Uri> GetPlanUrlAsync();

    Task<Uri> GetDependentListUrlAsync();
}
