using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Foundation.Rpc
{
    /// <summary>
    /// Where and how the service hosts its command/query channel and clients reach it.
    /// </summary>
    public interface IRpcConfiguration
    {
        EndpointAddress DefaultEndpointAddress { get; }

        TimeSpan DefaultOperationTimeout { get; }

        Binding DefaultBinding { get; }
    }
}
