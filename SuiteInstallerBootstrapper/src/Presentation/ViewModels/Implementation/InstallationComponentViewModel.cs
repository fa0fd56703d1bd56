/*
 * Wraps one selectable installation component for a checkbox tree. Child view models for the
 * component's children are built at construction, so the whole subtree is created up front. The
 * tri-state Checked value is forwarded straight to the component. The displayed name comes from
 * the first metadata entry: Description when non-empty, else DisplayName, else an empty string.
 * For example, Description "" with DisplayName "Core" shows "Core".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Foundation.Installer.Bootstrapper.Components;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Composition.Lifetimes;
using Foundation.Common.Extensions;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

/// <summary>
/// Represents the view model leveraged by a view that will render a selectable installation component.
/// </summary>
[UsedImplicitly]
internal sealed class InstallationComponentViewModel : ViewModel, IInstallationComponentViewModel
{
    private readonly ISelectableComponent _component;

    public InstallationComponentViewModel(
        ISelectableComponent component,
        IFactory<IInstallationComponentViewModel> componentViewModelFactory)
    {
        _component = component;
        Children = _component.Children.Select(child => componentViewModelFactory.Create(ExplicitDependency.From(child))).ToReadOnlyCollection(_component.Children.Count);
    }

    #region IInstallationView members

    /// <inheritdoc />
    public string Name => (string.IsNullOrEmpty(_component.Metadata.FirstOrDefault()?.Description) ? _component.Metadata.FirstOrDefault()?.DisplayName : _component.Metadata.FirstOrDefault()?.Description) ?? string.Empty;

    /// <inheritdoc />
    public bool? Checked
    {
        get
        {
            return _component.Checked;
        }

        set
        {
            _component.Checked = value;
        }
    }

    [Child]
    public IEnumerable<IInstallationComponentViewModel> Children { get; }

    #endregion

    protected override IEnumerable<IDisposable> ProvideSubscriptions()
    {
        // Checked has no field of its own, so this binding raises its change whenever the
        // component's Checked value changes from elsewhere.
        yield return Bind(() => _component.Checked, () => Checked);
    }

}
