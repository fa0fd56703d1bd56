/*
 * Turns a quarantine library's QuarantineItem into the service's own types. Convert builds a
 * QuarantinedItem with one ThreatInfo per detected threat, and each ThreatInfo points at the
 * item's quarantined path. ToThreat builds a Threat whose malware fields are flattened into
 * strings by JoinMalwareValues.
 */
using System;
using System.Linq;
using Calvotor.Abstractions.Quarantine;
using Suite.Common.Av;
using Suite.Common.Av.Communication;

namespace Suite.Service.Av.Internal;

internal static class QuarantineItemExtensions
{
    public static IQuarantinedItem Convert( this QuarantineItem item )
    {
        return new QuarantinedItem( item.Id, item.File.Name, item.Threats.Select( x => new ThreatInfo( x.Name, x.Type, x.Message, item.QuarantinedPath ) ).ToList(), item.QuarantinedAt );
    }

    public static Threat ToThreat( this QuarantineItem item, ThreatResolution resolution )
    {
        return new Threat( item.File.Name, resolution, item.JoinMalwareValues( p => p.Type ), item.JoinMalwareValues( p => p.Name ), item.JoinMalwareValues( p => p.Hash ), item.JoinMalwareValues( p => p.ScannerType ), item.JoinMalwareValues( p => p.UnpackerType ) );
    }

    /// <summary>
    /// Values keep the order of item.Threats, and the separator is a comma and a space; for
    /// example, threat types X and Y give "X, Y".
    /// </summary>
    public static string JoinMalwareValues<T>( this QuarantineItem item, Func<global::Calvotor.Abstractions.AvMalwareInfo, T> selector )
    {
        return string.Join( ", ", item.Threats.Select( selector ) );
    }
}
