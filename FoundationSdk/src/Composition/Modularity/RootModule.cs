/*
 * Stands at the top of the module tree: it wraps a composition node, builds its name from the
 * node's path with a culture-invariant format, names itself as its own parent, and provides no
 * services.
 */
using System.Globalization;

using Foundation.Annotations;

using Foundation.Composition;

namespace Foundation.Sdk.Composition.Modularity
{
    public sealed class RootModule :
        IApplicationModule
    {
        private readonly ICompositionNode compositionNode;

        public RootModule(ICompositionNode compositionNode)
        {
            Check.NotNull(compositionNode, nameof(compositionNode));

            this.compositionNode = compositionNode;
        }

        #region IApplicationModuleInfo Members

        public string Name => string.Format(CultureInfo.InvariantCulture, Properties.Strings.ApplicationModules_RootName_Format, compositionNode.Path);

        /// <summary>
        /// Following Parent from the root never yields null, because the root returns itself.
        /// </summary>
        public IApplicationModule Parent => this;

        public ICompositionNode CompositionNode => compositionNode;

        public TService GetService<TService>() where TService : class
        {
            // The root provides no services, so every lookup here yields null.
            return null;
        }

        #endregion
    }
}
