/*
 * Reports whether a quarantined item holds any threat whose app flags contain the ransomware
 * marker character.
 */
using System.Linq;
using Calvotor.Abstractions.Quarantine;

namespace Calvotor.Aura.Scanner;

internal static class QuarantineHelper
{
    public const char RansomwareFlag = 'R';

    public static bool IsRansomware(QuarantineItem quarantineItem)
       => quarantineItem.Threats.Any(p => p.AppFlags.Contains(RansomwareFlag));
}
