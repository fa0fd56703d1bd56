using System;
using Foundation.Rpc;
using Program.Tests.Client;
using Program.Tests.ClientPlugins;

namespace Program.Tests.Rpc
{
    /// <summary>
    /// The tests' own types that cross RPC. WCF reads the known types once per process, at the
    /// first message, so every test that opens a channel registers all of them first.
    /// </summary>
    internal static class TestTransportedTypes
    {
        static TestTransportedTypes()
        {
            foreach (var type in new[] { typeof(EchoQuery), typeof(EchoResponse), typeof(PingCommand), typeof(PongCallback), typeof(IssuedToken), typeof(QuarantinedFile) })
            {
                KnownTypesHelper.RegisterType(type);
            }
        }

        public static void Register()
        {
        }
    }
}
