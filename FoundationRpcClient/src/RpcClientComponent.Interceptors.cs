using System.Collections.Generic;
using System.Linq;
using Castle.DynamicProxy;
using Foundation.Composition;

namespace Foundation.Rpc.Client
{
    public abstract partial class RpcClientComponent
    {
        /// <summary>
        /// The proxy's interceptors in call order: the derived component's first, then the
        /// built-in chain; each is the singleton registered under its type.
        /// </summary>
        private IEnumerable<IInterceptor> createAllInterceptors(IServiceRegistry registry)
        {
            return ProvideInterceptorTypes()
                .Concat(builtinInterceptorTypes())
                .Select(type => (IInterceptor)registry.GetInstance(type));
        }
    }
}
