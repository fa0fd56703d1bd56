using Foundation.Common;

namespace Foundation.Vpn.Auto
{
    /// <summary>
    /// A condition's answer: whether to act and why; IsInnermost tells that no outer condition may
    /// override it.
    /// </summary>
    public sealed record ConditionResult(bool IsInnermost, Reason Reason)
    {
        public bool Result { get; init; }
    }
}
