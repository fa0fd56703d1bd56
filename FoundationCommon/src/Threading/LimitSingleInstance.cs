using System;
using System.Reflection;
using System.Threading;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Tells whether another process of this program already runs under the same instance id,
    /// through a named system object that exists while any instance holds it open. Disposing
    /// releases this process's hold.
    /// </summary>
    public sealed class LimitSingleInstance : IDisposable
    {
        private readonly Mutex _mutex;
        private readonly bool _isFirst;

        public LimitSingleInstance(string? instanceId)
        {
            InstanceId = instanceId;

            var program = Assembly.GetEntryAssembly()?.GetName().Name ?? AppDomain.CurrentDomain.FriendlyName;
            _mutex = new Mutex(false, $"Local\\{program}.{instanceId ?? "Default"}.SingleInstance", out _isFirst);
        }

        public string? InstanceId { get; }

        public bool IsAnotherInstanceRunning() => !_isFirst;

        public void Dispose()
        {
            _mutex.Dispose();
        }
    }
}
