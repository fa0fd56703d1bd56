/*
 * Builds the RPC endpoint address, binding and operation timeout once, in the constructor, and
 * serves them through read-only properties. The address is built from the product instance's
 * canonical name and its version cut to three parts. Off Windows the endpoint is unsecured TCP on
 * loopback; on Windows it is a local named pipe. Both bindings share the five-second open timeout,
 * an unlimited receive timeout and maximum message and reader quotas.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Sdk;

namespace Suite.Common.Communication
{
    internal sealed class RpcConfiguration : IRpcConfiguration
    {
        /// <summary>
        /// Both bindings use this as the open timeout, so opening a channel gives up after five
        /// seconds.
        /// </summary>
        private static readonly TimeSpan connectionTimeout = TimeSpan.FromSeconds(5);

        private const int DefaultTcpPort = 48731;

        private readonly EndpointAddress address;
        private readonly TimeSpan operationTimeout;
        private readonly Binding binding;

        public RpcConfiguration(IProductInstance productInstance)
        {
            Check.NotNull(productInstance, nameof(productInstance));

            operationTimeout = TimeSpan.FromSeconds(60);

            // Mono's WCF client refuses a duplex named-pipe channel, so off Windows the channel
            // runs over TCP, unsecured, on the loopback address (port: SUITE_RPC_PORT, else
            // DefaultTcpPort).
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                address = new EndpointAddress(string.Format(CultureInfo.InvariantCulture,
                    "net.tcp://127.0.0.1:{0}/{1}/{2}", TcpPort(), productInstance.PrimaryCanonicalName,
                    productInstance.Version.ToString(3)));
                // A receive timeout of TimeSpan.MaxValue means an idle channel is never closed by
                // that timeout, and int.MaxValue sizes let large messages through.
                binding = new NetTcpBinding(SecurityMode.None)
                {
                    OpenTimeout = connectionTimeout,
                    ReceiveTimeout = TimeSpan.MaxValue,
                    MaxBufferSize = int.MaxValue,
                    MaxBufferPoolSize = int.MaxValue,
                    MaxReceivedMessageSize = int.MaxValue,
                    ReaderQuotas = XmlDictionaryReaderQuotas.Max
                };
                return;
            }

            address = new EndpointAddress(string.Format(CultureInfo.InvariantCulture,
                "net.pipe://localhost/{0}/{1}", productInstance.PrimaryCanonicalName,
                productInstance.Version.ToString(3)));
            binding = new NetNamedPipeBinding
            {
                OpenTimeout = connectionTimeout,
                ReceiveTimeout = TimeSpan.MaxValue,
                MaxBufferSize = int.MaxValue,
                MaxBufferPoolSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max
            };
        }

        /// <inheritdoc />
        public EndpointAddress DefaultEndpointAddress { get { return address; } }
        /// <inheritdoc />
        public TimeSpan DefaultOperationTimeout { get { return operationTimeout; } }
        /// <inheritdoc />
        public Binding DefaultBinding { get { return binding; } }

        private static int TcpPort()
        {
            // NumberStyles.None accepts only plain digits, so an unset variable, a sign or spaces
            // fall back to DefaultTcpPort.
            return int.TryParse(Environment.GetEnvironmentVariable("SUITE_RPC_PORT"), NumberStyles.None, CultureInfo.InvariantCulture, out var port)
                ? port
                : DefaultTcpPort;
        }
    }
}
