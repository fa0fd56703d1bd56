using Foundation.AuraPlatform;
using Foundation.AuraPlatform.Auth;
using Foundation.AuraPlatform.Billing;
using Foundation.AuraPlatform.DeviceManagement;
using Foundation.Tracking.Web;

using Suite.Common;
using Suite.Common.Web;

namespace Suite.Service.AuraPlatform;

/// <summary>
/// <para>
/// Factory for creating delegating handlers for Aura API communications in the
/// Suite service.
/// </para>
/// </summary>
internal sealed class AuraPlatformHttpMessageHandlerFactory :
    HttpMessageHandlerFactoryBase,
    IAuraPlatformHttpMessageHandlerFactory
{
    /// <summary>
    /// Fixed to the class name so tracked Aura API traffic can be told apart from device management
    /// traffic handled by the sibling factory.
    /// </summary>
    private readonly string _eventSource;

    public AuraPlatformHttpMessageHandlerFactory(
        IHttpResponseConsumer httpResponseConsumer,
        IHttpMessageTrackingService trackingService) :
        base(httpResponseConsumer, trackingService) =>
        _eventSource = nameof(AuraPlatformHttpMessageHandlerFactory);

    /// <summary>
    /// Read by the base class as the source label for tracking and response handling.
    /// </summary>
    protected override string EventSource => _eventSource;
}

/// <summary>
/// <para>
/// Factory for creating delegating handlers for device management API
/// communications in the Suite service.
/// </para>
/// </summary>
internal sealed class DeviceManagementApiHttpMessageHandlerFactory :
    HttpMessageHandlerFactoryBase,
    IDeviceManagementApiHttpMessageHandlerFactory
{
    /// <summary>
    /// Uses its own class name as the label, keeping device management calls distinguishable from
    /// general Aura API calls.
    /// </summary>
    private readonly string _eventSource;

    public DeviceManagementApiHttpMessageHandlerFactory(
        IHttpResponseConsumer httpResponseConsumer,
        IHttpMessageTrackingService trackingService) :
        base(httpResponseConsumer, trackingService) =>
        _eventSource = nameof(DeviceManagementApiHttpMessageHandlerFactory);

    /// <summary>
    /// Read by the base class as the source label for tracking and response handling.
    /// </summary>
    protected override string EventSource => _eventSource;
}
