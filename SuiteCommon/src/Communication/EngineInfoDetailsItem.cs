/*
 * Serializable record pairing a string name with a string value.
 */
using System;

namespace Suite.Common.Communication
{
    [Serializable]
    public record EngineInfoDetailsItem(string Name, string Value);
}
