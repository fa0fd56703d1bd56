using System;

namespace Foundation.Sdk.Presentation.Composition
{
    /// <summary>
    /// Maps view-model contracts to the view-model types whose views render them.
    /// </summary>
    public interface IDataTemplateRegistry
    {
        bool TryGetDataTemplateType(Type dataTemplateContract, ref Type dataTemplateType);
    }
}
