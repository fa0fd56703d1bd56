/*
 * Defines the JSON bodies for the register and unregister calls. DataMember names set the
 * snake_case wire keys, so Manufacturer is sent as "make" and DeviceId as "device_id". Each
 * property starts as an empty string or empty array, so an initializer that leaves one out never
 * produces a null. Init-only setters fix the values once the object is built.
 */
using System.Runtime.Serialization;

using Foundation.Annotations;

namespace Foundation.AuraPlatform.DeviceManagement.Dto;

[DataContract]
internal sealed record RegisterDeviceRequest
{
  [DataMember(Name = "features", IsRequired = true)]
  public String[] Features
  {
    get;
    init;
  } = Array.Empty<String>();

  /// <summary>
  /// Both request types use "device_id", the key that identifies a device on the server.
  /// </summary>
  [DataMember(Name = "device_id", IsRequired = true)]
  public String DeviceId
  {
    get;
    init;
  } = String.Empty;

  [DataMember(Name = "name", IsRequired = true)]
  public String Name
  {
    get;
    init;
  } = String.Empty;

  [DataMember(Name = "model", IsRequired = true)]
  public String Model
  {
    get;
    init;
  } = String.Empty;

  [DataMember(Name = "device_type", IsRequired = true)]
  public String DeviceType
  {
    get;
    init;
  } = String.Empty;

  /// <summary>
  /// The wire key is "make", not the property name.
  /// </summary>
  [DataMember(Name = "make", IsRequired = true)]
  public String Manufacturer
  {
    get;
    init;
  } = String.Empty;

  [DataMember(Name = "platform", IsRequired = true)]
  public String Platform
  {
    get;
    init;
  } = String.Empty;

  [DataMember(Name = "os", IsRequired = true)]
  public String Os
  {
    get;
    init;
  } = String.Empty;

  [DataMember(Name = "os_version", IsRequired = true)]
  public String OsVersion
  {
    get;
    init;
  } = String.Empty;

  [DataMember(Name = "app_name", IsRequired = true)]
  public String AppName
  {
    get;
    init;
  } = String.Empty;

  [DataMember(Name = "app_version", IsRequired = true)]
  public String AppVersion
  {
    get;
    init;
  } = String.Empty;
}

[DataContract]
internal sealed record UnregisterDeviceRequest
{
  /// <summary>
  /// Holds the device hash, which must match the device_id value sent at registration.
  /// </summary>
  [DataMember(Name = "device_id", IsRequired = true)]
  public String DeviceId
  {
    get;
    init;
  } = String.Empty;
}
