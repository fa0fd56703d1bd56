/*
 * Exposes the read-only collection of selectable components.
 */
using System.Collections.Generic;

namespace Foundation.Installer.Bootstrapper.Components;

public interface ISelectableComponentsCatalog
{
	IReadOnlyCollection<ISelectableComponent> Components { get; }
}
