/*
 * Represents one package or feature as a tri-state checkbox tree whose check marks are turned into
 * install plans. The constructor builds the children recursively through the factory, then takes
 * its own check from them or, for a leaf, from the detect result, and plans itself. Setting
 * Checked pushes a definite value down the tree and re-plans each node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Installer.Bootstrapper.Metadata;
using Foundation.Sdk.Presentation.ViewModels;

namespace Foundation.Installer.Bootstrapper.Components
{
    internal sealed class SelectableComponent : NotifyPropertyChanged, ISelectableComponent
    {
        private readonly IComponentMetadata _componentMetadata;
        private readonly IDetectResult _detectResult;
        private readonly IComponentSelector _componentSelector;
        private readonly IDisposable _disposable;
        /// <summary>
        /// A null value means the children are mixed. A checked or mixed node is planned as Local,
        /// and only false is planned as Absent.
        /// </summary>
        private bool? _checked;

        public SelectableComponent(
            [NotNull] IComponentMetadata componentMetadata,
            [NotNull] IDetectResult detectResult,
            [NotNull] IComponentSelector componentSelector,
            [NotNull] SelectableComponentFactory factory,
            [CanBeNull] ISelectableComponent parent)
        {
            Check.NotNull(componentMetadata, nameof(componentMetadata));
            Check.NotNull(detectResult, nameof(detectResult));
            Check.NotNull(componentSelector, nameof(componentSelector));
            Check.NotNull(factory, nameof(factory));

            _componentMetadata = componentMetadata;
            _detectResult = detectResult;
            _componentSelector = componentSelector;

            Parent = parent;
            // Each child is fully built and planned before this node works out its own state.
            Children = componentMetadata.Features.Select(component => factory.Create(component, this))
                                        .ToReadOnlyCollection(componentMetadata.Features.Count);

            if (Children.Any())
            {
                // For example, children true, true, false give null; all true give true; all false
                // give false.
                if (Children.All(child => child.Checked == true))
                {
                    _checked = true;
                }
                else if (Children.All(child => child.Checked == false))
                {
                    _checked = false;
                }
                else
                {
                    _checked = null;
                }
            }
            else
            {
                // A leaf has no children to summarise, so its state comes from detection.
                _checked = GetComponentState();
            }

            // Plans the initial state during construction, so the selector matches the tree before
            // anyone changes a check.
            SetComponentState(_checked != false);

            // Subscriptions to every child's Checked are combined into one disposable, which
            // Dispose releases.
            _disposable = Disposable.Create(Children.Select(child => child.Bind(component => component.Checked, HandleChildStateChanged)));
        }

        public ISelectableComponent Parent { get; }

        public IReadOnlyCollection<ISelectableComponent> Children { get; }

        public IEnumerable<IComponentMetadata> Metadata
        {
            get { yield return _componentMetadata; }
        }

        public bool? Checked
        {
            get { return _checked; }
            set
            {
                // The cascade runs only when the value actually changes and is definite; setting
                // null leaves the children as they are.
                if (SetProperty(ref _checked, value))
                {
                    if (_checked != null)
                    {
                        foreach (var selectableComponent in Children)
                        {
                            // Each child's setter cascades further down and plans itself, so the
                            // whole subtree is planned before this node.
                            selectableComponent.Checked = _checked;
                        }
                    }
                }

                // Runs even when the value is unchanged, so every set re-plans this node.
                SetComponentState(_checked != false);
            }
        }

        public void Dispose()
        {
            foreach (var child in Children.OfType<IDisposable>())
            {
                child.Dispose();
            }

            _disposable.Dispose();
        }

        private bool GetComponentState()
        {
            // On a fresh install every component starts checked.
            if (!_detectResult.IsInstalled)
            {
                return true;
            }

            // Features and packages count as checked only when detection reports them Installed;
            // any other metadata type stays checked.
            switch (_componentMetadata)
            {
                case IFeatureMetadata feature:
                    return _detectResult.GetComponentState(feature.Id) == ComponentState.Installed;
                case IPackageMetadata package:
                    return _detectResult.GetComponentState(package.Id) == ComponentState.Installed;
            }

            return true;
        }

        private void SetComponentState(bool isChecked)
        {
            var state = isChecked ? ComponentState.Local : ComponentState.Absent;

            switch (_componentMetadata)
            {
                case IFeatureMetadata feature:
                    _componentSelector.PlanComponent(feature.Id, state);
                    return;
                case IPackageMetadata package:
                    _componentSelector.PlanComponent(package.Id, state);
                    return;
            }
        }

        private void HandleChildStateChanged()
        {
        }
    }
}
