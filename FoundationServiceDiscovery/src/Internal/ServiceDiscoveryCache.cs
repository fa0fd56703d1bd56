/*
 * Keeps raw sections in a "ServiceDiscovery" data container, keyed by section key and parameters.
 * Each lookup, write or removal builds a plain key string, derives a storage name from it with
 * DeriveSecureString, and reads or writes a SerializableRawSection under that name. The derivation
 * key lives in the container's empty-string entry and is generated and stored there on first use.
 * Disposing the cache disposes the opened container.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using NLog;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Diagnostics;
using Foundation.Common.Reflection;
using Foundation.Common.Security;

namespace Foundation.ServiceDiscovery.Internal
{
    internal sealed class ServiceDiscoveryCache : IServiceDiscoveryCache, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IDataContainer dataContainer;
        private readonly DeriveSecureString deriveSecureString;

        public ServiceDiscoveryCache(IDataContainer dataContainer)
        {
            Check.NotNull(dataContainer, nameof(dataContainer));
            // The cache keeps the container returned by Open and disposes it in Dispose.
            this.dataContainer = dataContainer.Open("ServiceDiscovery");
            // The derivation key is loaded here, once, before any call can derive a storage name.
            this.deriveSecureString = new DeriveSecureString(GetDataCryptographyKeyOrDefault(this.dataContainer), 16);
        }

        public void Dispose()
        {
            this.dataContainer.Dispose();
        }

        #region IServiceDiscoveryCache

        /// <summary>Tries to get section data from cache.</summary>
        /// <param name="sectionKey">Section key.</param>
        /// <param name="parameters">Parameters of section.</param>
        /// <param name="section">Section data.</param>
        /// <returns>True if cached section data exists.</returns>
        public bool TryGetCachedSection(SectionKey sectionKey, ServiceDiscoveryParameters parameters, [NotNullWhen(true)] out IRawSection section)
        {
            Check.NotNull(sectionKey, nameof(sectionKey));
            Check.NotNull(parameters, nameof(parameters));
            // All three cache methods build and derive the name the same way, so they address the
            // same entry for a given key and parameters.
            var cacheKey = GetCacheKey(sectionKey, parameters);
            var secureHash = this.deriveSecureString.DeriveString(cacheKey);
            if (this.dataContainer.TryReadAny(secureHash, out SerializableRawSection value))
            {
                section = value;
                return true;
            }

            section = null;
            return false;
        }

        /// <summary>Update cache for section with parameters.</summary>
        /// <param name="sectionKey">Section key.</param>
        /// <param name="parameters">Parameters of section.</param>
        /// <param name="section">Section data.</param>
        public void UpdateCache(SectionKey sectionKey, ServiceDiscoveryParameters parameters, IRawSection section)
        {
            Check.NotNull(sectionKey, nameof(sectionKey));
            Check.NotNull(parameters, nameof(parameters));
            Check.NotNull(section, nameof(section));
            var cacheKey = GetCacheKey(sectionKey, parameters);
            var secureHash = this.deriveSecureString.DeriveString(cacheKey);
            // A failed write is reported through ExceptionPolicy, not thrown, with the metadata id
            // in the message.
            if (!this.dataContainer.TryWriteAny(secureHash, new SerializableRawSection(section)))
            {
                ExceptionPolicy.ReportException(new ServiceDiscoveryException("Can't update local discovery data for " + section.Metadata.Id));
            }
        }

        /// <summary>Remove section data from cache.</summary>
        /// <param name="sectionKey">Section key.</param>
        /// <param name="parameters">Parameters of section.</param>
        public void ClearCache(SectionKey sectionKey, ServiceDiscoveryParameters parameters)
        {
            Check.NotNull(sectionKey, nameof(sectionKey));
            Check.NotNull(parameters, nameof(parameters));
            var cacheKey = GetCacheKey(sectionKey, parameters);
            var secureHash = this.deriveSecureString.DeriveString(cacheKey);
            // Removal writes a default (null) value under the derived name.
            this.dataContainer.TryWriteAny<SerializableRawSection>(secureHash, default);
        }

        #endregion

        /// <summary>
        /// Storable copy of a section; the KnownType attributes list the metadata and custom-data
        /// types it carries.
        /// </summary>
        [KnownType(typeof(SectionCustomData))]
        [KnownType(typeof(SectionMetadata))]
        [Serializable]
        private sealed class SerializableRawSection : IRawSection, ISection, ISerializable
        {
            private readonly SectionKey ck;
            private readonly SectionMetadata cl;
            private readonly SectionCustomData cm;
            private readonly ReadOnlyMemory<byte> cn;

            /// <summary>
            /// Copies the source section's members as they are; the payload is turned into an array
            /// only when GetObjectData runs.
            /// </summary>
            public SerializableRawSection(IRawSection rawSection)
            {
                this.ck = rawSection.SectionKey;
                this.cl = rawSection.Metadata;
                this.cn = rawSection.Value;
                this.cm = rawSection.CustomData;
            }

            private SerializableRawSection(SerializationInfo serializationInfo, StreamingContext streamingContext)
            {
                // The names are those GetObjectData writes.
                var sectionName = serializationInfo.GetString(nameof(this.SectionKey));
                // A null or empty stored name maps to SectionKey.None instead of being parsed.
                this.ck = string.IsNullOrEmpty(sectionName) ? SectionKey.None : SectionKey.ToSectionKey(sectionName);

                this.cl = (SectionMetadata)serializationInfo.GetValue(nameof(this.Metadata), typeof(SectionMetadata));
                this.cm = (SectionCustomData)serializationInfo.GetValue(nameof(this.CustomData), typeof(SectionCustomData));
                // GetObjectData stores the payload as a byte array; it is wrapped back into
                // read-only memory here.
                this.cn = new ReadOnlyMemory<byte>((byte[])serializationInfo.GetValue(nameof(this.Value), typeof(byte[])));
            }

            public SectionKey SectionKey
            {
                get { return this.ck; }
            }

            public SectionMetadata Metadata
            {
                get { return this.cl; }
            }

            public SectionCustomData CustomData
            {
                get { return this.cm; }
            }

            public ReadOnlyMemory<byte> Value
            {
                get { return this.cn; }
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // Only the section name is stored for the key; the deserializing constructor
                // rebuilds the key from it with ToSectionKey.
                info.AddValue(nameof(this.SectionKey), this.SectionKey.SectionName);
                info.AddValue(nameof(this.Metadata), this.Metadata);
                info.AddValue(nameof(this.CustomData), this.CustomData);
                info.AddValue(nameof(this.Value), this.Value.ToArray());
            }
        }

        /// <summary>
        /// Example: parameters a=1 then b=2 give "&lt;key text&gt;:a=1b=2". Pairs have no separator
        /// and follow the enumeration order of Parameters, so the same pairs in another order give
        /// another key.
        /// </summary>
        private static string GetCacheKey(SectionKey sectionKey, ServiceDiscoveryParameters parameters)
        {
            var builder = new StringBuilder();
            builder.Append(sectionKey);
            builder.Append(':');
            foreach (var item in parameters.Parameters)
            {
                builder.Append(item.Key);
                builder.Append('=');
                builder.Append(item.Value);
            }

            return builder.ToString();
        }

        private static byte[] GetDataCryptographyKeyOrDefault(IDataContainer container)
        {
            // The derivation key is stored under the empty string, apart from section entries,
            // which use derived names.
            if (!container.TryRead(string.Empty, TypeCache.ByteArray, out var value))
            {
                // When no key is stored, 16 new bytes are derived from a generator salted with the
                // current Stopwatch timestamp.
                using (var derive = ObjectProtector.CreateDeriveBytes("KeyGen", BitConverter.GetBytes(Stopwatch.GetTimestamp()), 16))
                {
                    value = derive.GetBytes(16);
                    // If saving fails, only a warning is logged and this instance keeps using the
                    // new key, but a later instance will find no stored key and generate another.
                    if (!container.TryWrite(string.Empty, value))
                    {
                        Logger.Warn("Unable to save cryptography key to cache");
                    }
                }
            }

            // A null read value falls back to an empty array.
            return (byte[])value ?? Array.Empty<byte>();
        }
    }
}
