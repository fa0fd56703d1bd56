/*
 * A tree node for a selectable component. It holds metadata, a nullable checked value, a parent
 * and children, and raises property-change notifications.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Foundation.Installer.Bootstrapper.Metadata;

namespace Foundation.Installer.Bootstrapper.Components;

public interface ISelectableComponent : INotifyPropertyChanged
{
	IEnumerable<IComponentMetadata> Metadata { get; }

	bool? Checked { get; set; }

	ISelectableComponent Parent { get; }

	IReadOnlyCollection<ISelectableComponent> Children { get; }
}
