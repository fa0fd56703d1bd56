/*
 * Data-contract records for billing plan and subscription requests and responses; each DataMember
 * Name maps a property to a snake_case wire key, so renaming a property keeps the wire format but
 * changing a Name alters it.
 */
namespace Foundation.AuraPlatform.Billing.Dto;
using System;
using System.Runtime.Serialization;

/// <summary>
/// The property: target puts DataMember on the generated properties of the positional record, since
/// the attribute applies only to properties and fields.
/// </summary>
[DataContract]
internal sealed record PlanRequest([property: DataMember(Name = "category_key")] string Category,
                                   [property: DataMember(Name = "plan_code")] string PlanCode);

[DataContract]
internal sealed record PlanResponse
{
    [DataMember(Name = "category_key")]
    public string Category { get; init; } = string.Empty;

    [DataMember(Name = "plan_code")]
    public string Code { get; init; } = string.Empty;

    [DataMember(Name = "title")]
    public string Title { get; init; } = string.Empty;
}

[DataContract]
internal sealed record SubscriptionRequest([property: DataMember(Name = "user_id")] string UserId);

/// <summary>
/// Category and PlanCode use the same wire keys as in PlanResponse, category_key and plan_code.
/// </summary>
[DataContract]
internal sealed record SubscriptionResponse
{
    [DataMember(Name = "user_id")]
    public string UserId { get; init; } = string.Empty;

    [DataMember(Name = "name")]
    public string Name { get; init; } = string.Empty;

    [DataMember(Name = "class")]
    public string Class { get; init; } = string.Empty;

    [DataMember(Name = "category_key")]
    public string Category { get; init; } = string.Empty;

    [DataMember(Name = "status")]
    public string Status { get; init; } = string.Empty;

    [DataMember(Name = "term_start")]
    public DateTime TermStart { get; init; }

    [DataMember(Name = "term_end")]
    public DateTime TermEnd { get; init; }

    [DataMember(Name = "term_renews")]
    public bool TermRenews { get; init; }

    [DataMember(Name = "plan_code")]
    public string PlanCode { get; init; } = string.Empty;
}
