using System;

namespace Foundation.Common.Web
{
    /// <summary>
    /// Creates <see cref="HttpChannel"/>s to one base address.
    /// </summary>
    public interface IHttpChannelFactory
    {
        HttpChannel Create(Uri baseAddress, ChannelParameters parameters);
    }
}
