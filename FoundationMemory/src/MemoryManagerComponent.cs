using Foundation.Composition;

namespace Foundation.Memory
{
    /// <summary>
    /// Registers the process's one memory manager.
    /// </summary>
    public sealed class MemoryManagerComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            registrar.RegisterSingleton<IMemoryManager, MemoryManager>();
        }
    }
}
