using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Suite.Service.ServiceDiscovery.SuiteFeatures;

/// <summary>
/// Maps feature ids to their settings; lookups use the default ordinal, case-sensitive string
/// comparer.
/// </summary>
[Serializable]
public class SuiteFeaturesConfig : Dictionary<string, SuiteFeatureData>
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SuiteFeaturesConfig"/> class.
    /// </summary>
    public SuiteFeaturesConfig()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SuiteFeaturesConfig"/>
    /// class with serialized data.
    /// </summary>
    protected SuiteFeaturesConfig(SerializationInfo serializationInfo, StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
    }

    #endregion
}
