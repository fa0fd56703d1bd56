namespace Foundation.Sdk.Features
{
    /// <summary>
    /// A condition a feature toggle depends on. It carries only its data; the
    /// IFeatureConditionResolver that can process it decides whether it holds.
    /// </summary>
    public interface IFeatureCondition
    {
    }
}
