/*
 * Presents several selectable components as one: metadata is the concatenation of every member's
 * metadata, the checked state is folded from all members into a tri-state value, and setting it
 * pushes the value down to each member. Parent is stored as given.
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
  public sealed class AggregatedSelectableComponent : NotifyPropertyChanged, ISelectableComponent
  {
    private readonly IReadOnlyCollection<ISelectableComponent> _components;

    public AggregatedSelectableComponent(
      [NotNull] IReadOnlyCollection<ISelectableComponent> components,
      ISelectableComponent parent,
      bool flatten)
    {
      Check.NotNull(components, nameof(components));
      _components = components;
      Parent = parent;

      // With flatten set the aggregate exposes no children at all; otherwise it concatenates each
      // member's children in member order.
      Children = flatten
        ? Array.Empty<ISelectableComponent>()
        : _components.SelectMany(component => component.Children).ToReadOnlyCollection();
    }

    public IEnumerable<IComponentMetadata> Metadata =>
      _components.SelectMany(component => component.Metadata);

    public bool? Checked
    {
      get
      {
        // A null member counts as unchecked here, so true needs every member exactly true; an
        // empty collection passes All and reads as true.
        if (_components.All(component => component.Checked ?? false))
        {
          return true;
        }

        if (_components.All(component => component.Checked == false))
        {
          return false;
        }

        // Mixed members, or any null member, give null: {true, false} and {true, null} both end
        // here.
        return null;
      }
      set
      {
        foreach (var component in _components)
        {
          component.Checked = value;
        }
      }
    }

    public ISelectableComponent Parent { get; }
    public IReadOnlyCollection<ISelectableComponent> Children { get; }
  }
}
