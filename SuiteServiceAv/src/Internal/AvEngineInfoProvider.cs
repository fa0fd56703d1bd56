/*
 * Exposes the engine's info as an update time plus a flat list of property-name and value-string
 * pairs, rebuilt by reflection whenever the underlying provider raises EngineInfoChanged.
 * Initialize subscribes and then builds once, so the values are filled before any event arrives.
 * Each rebuild sets UpdatedAt and Details before raising InfoChanged, so handlers see the new
 * values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Calvotor.Abstractions.Engine;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;

namespace Suite.Service.Av.Internal
{


internal sealed class AvEngineInfoProvider : IAvEngineInfoProvider, IInitializable, IDisposable
{
    private readonly IEngineInfoProvider _engineInfoProvider;

    public AvEngineInfoProvider(IEngineInfoProvider engineInfoProvider)
    {
        Check.NotNull(engineInfoProvider, nameof(engineInfoProvider));
        _engineInfoProvider = engineInfoProvider;
    }

    public event EventHandler InfoChanged;

    public DateTimeOffset? UpdatedAt { get; private set; }

    /// <summary>
    /// Starts as an empty list rather than null, so a reader before Initialize gets no items.
    /// </summary>
    public IImmutableList<Suite.Common.Communication.EngineInfoDetailsItem> Details { get; private set; } = ImmutableList<Suite.Common.Communication.EngineInfoDetailsItem>.Empty;

    public void Initialize()
    {
        _engineInfoProvider.EngineInfoChanged += OnInternalEngineInfoChanged;
        ProcessEngineInfoChanges();
    }

    public void Dispose()
    {
        _engineInfoProvider.EngineInfoChanged -= OnInternalEngineInfoChanged;
    }

    private void OnInternalEngineInfoChanged(object sender, EventArgs e)
    {
        ProcessEngineInfoChanges();
    }

    private void ProcessEngineInfoChanges()
    {
        UpdatedAt = _engineInfoProvider.EngineInfo.UpdatedAt;
        UpdateEngineInfoDetails();
        InfoChanged.SafeInvoke(this, EventArgs.Empty);
    }

    private void UpdateEngineInfoDetails()
    {
        var details = ExtractEngineInfoDetails();
        // Details is replaced with a new immutable list instead of being changed in place, so a
        // reader holding the previous list keeps a stable snapshot.
        Details = ImmutableList.CreateRange(details);
    }

    private IReadOnlyList<Suite.Common.Communication.EngineInfoDetailsItem> ExtractEngineInfoDetails()
    {
        var engineInfo = _engineInfoProvider.EngineInfo;
        // Only public instance properties declared on the runtime type itself are taken;
        // inherited, static and non-public properties are left out.
        var properties = engineInfo.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
        var result = new List<Suite.Common.Communication.EngineInfoDetailsItem>(properties.Length);
        foreach (var info in properties)
        {
            // A property whose value is null yields an item with a null value string.
            result.Add(new Suite.Common.Communication.EngineInfoDetailsItem(info.Name, info.GetValue(engineInfo)?.ToString()));
        }
        return result;
    }
}
}
