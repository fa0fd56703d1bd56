/*
 * Builds the top level of the selection tree, one root component per package in the bootstrapper
 * metadata, and each root builds its features beneath it. Dispose disposes the roots, which
 * dispose their children in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Installer.Bootstrapper.Metadata;

namespace Foundation.Installer.Bootstrapper.Components
{
    internal sealed class SelectableComponentsCatalog : ISelectableComponentsCatalog
    {
        public SelectableComponentsCatalog(
            [NotNull] IBootstrapperApplicationMetadata bootstrapperMetadata,
            [NotNull] SelectableComponentFactory selectableComponentFactory)
        {
            Check.NotNull(bootstrapperMetadata, nameof(bootstrapperMetadata));
            Check.NotNull(selectableComponentFactory, nameof(selectableComponentFactory));

            // Building the roots also builds and plans their whole subtrees through the selector,
            // so constructing the catalog alone sets up the initial plan.
            Components = bootstrapperMetadata.Packages.Values.Select(package => selectableComponentFactory.Create(package, null)).ToReadOnlyCollection(bootstrapperMetadata.Packages.Count);
        }

        public IReadOnlyCollection<ISelectableComponent> Components { get; }

        public void Dispose()
        {
            foreach (var disposable in Components.OfType<IDisposable>())
            {
                disposable.Dispose();
            }
        }
    }
}
