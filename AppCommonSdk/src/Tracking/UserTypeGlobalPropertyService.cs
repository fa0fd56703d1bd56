/*
 * Keeps the user_type global property in step with the IsEmployee flag from the value catalog,
 * writing Employee or RegularUser. The flag is wrapped with Bool.False given as its default.
 * Initialize subscribes to changes and publishes the current value, and Dispose detaches the
 * handler.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Tracking.Distribution.Events;

using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using System;
using Foundation.Common.Data;

#nullable enable
namespace App.Common.Sdk.Tracking
{
public sealed class UserTypeGlobalPropertyService : IContainerScopeService, IDisposable
{
    private readonly IGlobalPropertyAppender _globalPropertyAppender;
    private readonly IValuable<Bool> _isEmployeeAvailable;

    public UserTypeGlobalPropertyService(
        [NotNull] IGlobalPropertyAppender globalPropertyAppender,
        [NotNull] IValueProviderCatalog valueProviderCatalog)
    {
        valueProviderCatalog.CheckNotNull(nameof(valueProviderCatalog));
        globalPropertyAppender.CheckNotNull(nameof(globalPropertyAppender));

        _globalPropertyAppender = globalPropertyAppender;
        _isEmployeeAvailable = valueProviderCatalog.Get<Bool>("IsEmployee").GetValuableOrDefault(Bool.False, "isEmployee");
    }

    public void Dispose()
    {
        _isEmployeeAvailable.ValueChanged -= OnIsEmployeeChanged;
    }

    public void Initialize()
    {
        // Subscribing before reading the current value means a change that lands between the two
        // steps still reaches the appender instead of being lost.
        _isEmployeeAvailable.ValueChanged += OnIsEmployeeChanged;
        UpdateUserType((bool)_isEmployeeAvailable.Value);
    }

    private void OnIsEmployeeChanged(object sender, ValueEventArgs<Bool> args)
    {
        // Each change republishes under the same key as Initialize, so the handler and the initial
        // read share one mapping in UpdateUserType.
        UpdateUserType((bool)args.Value);
    }

    private void UpdateGlobalProperty(string key, object value)
    {
        _globalPropertyAppender.AddGlobalProperty(key, value);
    }

    private void UpdateUserType(bool isEmployee)
    {
        UpdateGlobalProperty("user_type", isEmployee ? "Employee" : "RegularUser");
    }
}
}
