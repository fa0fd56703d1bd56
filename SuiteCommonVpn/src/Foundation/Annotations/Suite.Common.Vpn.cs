/*
 * Declares internal marker attributes and, for VPN code, an immutable record describing an IP
 * address and its connection, location and provider details, plus a composition component.
 * IPInformation serializes itself through ISerializable: GetObjectData writes six named values and
 * the private constructor reads the same names back, so a name changed on one side must change on
 * the other. Register passes this assembly to KnownTypesHelper.RegisterAssembly.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using Foundation.Composition;
using Foundation.Networking.Web;
using Foundation.Rpc;
using Foundation.Sdk.Composition;

namespace Foundation.Annotations
{
    /// <summary>
    /// AllowMultiple lets one assembly or class carry several of these, each naming its own type.
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Assembly | global::System.AttributeTargets.Class, AllowMultiple = true)]
    internal sealed class ForceAssemblyReferenceAttribute : global::System.Attribute
    {
        private readonly global::System.Type forcedType;

        public ForceAssemblyReferenceAttribute(global::System.Type forcedType)
        {
            this.forcedType = forcedType;
            DummyMethod(ForcedType);
        }

        public global::System.Type ForcedType => forcedType;

        internal static void DummyMethod(global::System.Type dummy)
        {
        }
    }

    [global::System.AttributeUsage(global::System.AttributeTargets.Method)]
    [global::System.Diagnostics.Conditional("DEBUG")]
    internal sealed class InstanceInitializerAttribute : global::System.Attribute
    {
        public InstanceInitializerAttribute()
        {
        }
    }

    /// <summary>
    /// Because of Conditional("DEBUG"), uses of this attribute are kept in metadata only when DEBUG
    /// is defined where it is applied.
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct, AllowMultiple = true)]
    [global::System.Diagnostics.Conditional("DEBUG")]
    internal sealed class KeepNamespaceImportAttribute : global::System.Attribute
    {
        private readonly global::System.Type namespaceType;

        public KeepNamespaceImportAttribute(global::System.Type namespaceType)
        {
            this.namespaceType = namespaceType;
        }

        public global::System.Type NamespaceType => namespaceType;
    }

    [global::System.AttributeUsage(global::System.AttributeTargets.Parameter)]
    internal sealed class ValidatedNotNullAttribute : global::System.Attribute
    {
        public ValidatedNotNullAttribute()
        {
        }
    }
}

namespace Suite.Common.Vpn
{
    /// <summary>
    /// Information about an IP address.
    /// </summary>
    [Serializable]
    [KnownType(typeof(IPAddress))]
    public sealed record IPInformation : IIPInformation, ISerializable
    {
        /// <summary>
        /// An empty <see cref="IPInformation"/>.
        /// </summary>
        public static readonly IPInformation Empty = new IPInformation();

        public IPInformation()
        {
        }

        /// <summary>
        /// Runs when a serializer rebuilds the record. GetValue and GetString throw a
        /// SerializationException if a name is absent, so data that lacks any of the six names
        /// fails here.
        /// </summary>
        private IPInformation(SerializationInfo serializationInfo, StreamingContext streamingContext)
        {
            // The value was written as a bool?, so a stored null stays null instead of becoming
            // false.
            IsConnected = (bool?)serializationInfo.GetValue("IsConnected", typeof(bool?));
            InternetServiceProvider = serializationInfo.GetString("InternetServiceProvider");
            CountryCode = serializationInfo.GetString("CountryCode");
            CountryName = serializationInfo.GetString("CountryName");
            City = serializationInfo.GetString("City");
            object address = serializationInfo.GetValue("Address", typeof(IPAddress));
            // A null stored address, which GetObjectData writes when Address is null, becomes
            // IPAddress.Any. This matches the property's default.
            Address = (IPAddress)(address ?? IPAddress.Any);
        }

        /// <inheritdoc />
        public IPAddress Address { get; init; } = IPAddress.Any;

        /// <inheritdoc />
        public bool? IsConnected { get; init; }

        /// <inheritdoc />
        public string? InternetServiceProvider { get; init; }

        /// <inheritdoc />
        public string? CountryCode { get; init; }

        /// <inheritdoc />
        public string? CountryName { get; init; }

        /// <inheritdoc />
        public string? City { get; init; }

        /// <summary>
        /// This is an explicit implementation, so it is reached only through the ISerializable
        /// interface. The names it writes are the ones the private constructor reads.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo serializationInfo, StreamingContext streamingContext)
        {
            serializationInfo.AddValue("IsConnected", IsConnected);
            serializationInfo.AddValue("InternetServiceProvider", InternetServiceProvider);
            serializationInfo.AddValue("CountryCode", CountryCode);
            serializationInfo.AddValue("CountryName", CountryName);
            serializationInfo.AddValue("City", City);
            // A plain copy: under Mono the framework's own addresses (IPAddress.Any, the default)
            // are a read-only subclass that the data contract serializer refuses.
            serializationInfo.AddValue("Address", Address == null ? null : IPAddress.Parse(Address.ToString()));
        }
    }

    [ExtensionModule("Transport")]
    public sealed class SuiteVpnCommonComponent : ICompositionComponent
    {
        /// <inheritdoc />
        public void Register(ICompositionRegistrar registrar)
        {
            // GetType().Assembly is the assembly declaring this component and IPInformation.
            KnownTypesHelper.RegisterAssembly(GetType().Assembly);
        }
    }
}
