namespace Foundation.Common.Processor
{
    /// <summary>The kind of cores of a hybrid processor a thread is asked to run on.</summary>
    public enum EfficiencyClass
    {
        /// <summary>The cores of the lowest efficiency class: slower, using less power.</summary>
        Efficiency,

        /// <summary>The cores of the highest efficiency class.</summary>
        Performance,
    }
}
