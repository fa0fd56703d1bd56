/*
 * Exposes a constant engine contract version, always 17.
 */
#pragma warning disable 1591

namespace Calvotor.Aura.Manager.Engine
{
    internal class EngineContractProvider : IEngineContractProvider
    {
        public int Version => 17;
    }
}
