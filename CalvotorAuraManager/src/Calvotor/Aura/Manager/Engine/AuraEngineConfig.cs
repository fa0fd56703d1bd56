/*
 * Supplies fixed update timing for the engine: updates expire after four days and are checked for
 * every four hours, both set once in the constructor.
 */
using Calvotor.Abstractions.Engine;
using System;

namespace Calvotor.Aura.Manager.Engine
{

internal class AuraEngineConfig : IEngineConfig
{
    private readonly TimeSpan _updateExpireInterval;
    private readonly TimeSpan _updateCheckInterval;

    public TimeSpan UpdateExpireInterval => _updateExpireInterval;

    public TimeSpan UpdateCheckInterval => _updateCheckInterval;

    public AuraEngineConfig()
    {
        _updateExpireInterval = TimeSpan.FromDays(4.0);
        _updateCheckInterval = TimeSpan.FromHours(4.0);
    }
}

}
