/*
 * A serializable record of one quarantined file, holding its id, original location, threat list
 * and quarantine time as Unix seconds, that compares and hashes by Id alone. GetObjectData writes
 * four named entries and the private serialization constructor reads them back. Reading tolerates
 * a missing QuarantinedAt entry, which becomes 0, and Threats stored as sequences other than
 * List<ThreatInfo>.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Foundation.Annotations;
using Suite.Common.Av.Communication;

namespace Suite.Service.Av.Internal;

[Serializable]
[KnownType( typeof( ThreatInfo ) )]
[KnownType( typeof( List<ThreatInfo> ) )]
internal sealed class QuarantinedItem : IQuarantinedItem, IEquatable<IQuarantinedItem>, ISerializable
{
    private readonly Guid _id;
    private readonly long _quarantinedAt;
    private readonly IReadOnlyCollection<ThreatInfo> _threats;
    private readonly string _originalLocation;

    public QuarantinedItem( Guid id, string originalLocation, IReadOnlyCollection<ThreatInfo> threats, DateTimeOffset quarantinedAt )
    {
        Check.NotEmpty( originalLocation, nameof( originalLocation ) );
        Check.NotEmpty( threats, nameof( threats ) );

        _id = id;
        _originalLocation = originalLocation;
        // Only whole seconds are kept, so a moment 90.7 seconds after the Unix epoch is stored as
        // 90.
        _quarantinedAt = quarantinedAt.ToUnixTimeSeconds();
        _threats = threats;
    }

    private QuarantinedItem( SerializationInfo serializationInfo, StreamingContext streamingContext )
    {
        // GetObjectData writes Id as "D"-format text, so ParseExact here must use the same format.
        _id = Guid.ParseExact( serializationInfo.GetValue( "Id", typeof( string ) ).ToString(), "D" );
        _originalLocation = serializationInfo.GetString( "OriginalLocation" );

        // GetInt64 throws SerializationException when the entry is absent, so data written without
        // QuarantinedAt still loads, with a time of 0.
        try
        {
            _quarantinedAt = serializationInfo.GetInt64( "QuarantinedAt" );
        }
        catch( SerializationException )
        {
            _quarantinedAt = 0;
        }

        _threats = GetThreats( serializationInfo );
    }

    public Guid Id => _id;
    public string OriginalLocation => _originalLocation;
    public IReadOnlyCollection<ThreatInfo> Threats => _threats;
    public long QuarantinedAt => _quarantinedAt;

    /// <summary>
    /// Scans for the "Threats" entry and returns a List&lt;ThreatInfo&gt; as is. An empty
    /// non-string sequence gives an empty list, and any other sequence gives its ThreatInfo
    /// elements. A null value stops the scan, and the method then falls back to GetValue.
    /// </summary>
    private static List<ThreatInfo> GetThreats( SerializationInfo serializationInfo )
    {
        SerializationInfoEnumerator enumerator = serializationInfo.GetEnumerator();

        while( enumerator.MoveNext() )
        {
            SerializationEntry entry = enumerator.Current;

            if( entry.Name != "Threats" )
            {
                continue;
            }

            if( entry.Value == null )
            {
                break;
            }

            if( entry.Value is List<ThreatInfo> list )
            {
                return list;
            }

            if( !( entry.Value is IEnumerable it ) || it is string )
            {
                continue;
            }

            List<object> items = it.Cast<object>().ToList();

            if( !items.Any() )
            {
                return new List<ThreatInfo>();
            }

            // Elements that are not ThreatInfo are dropped, so two ThreatInfo and one other object
            // yield a list of two.
            if( items.OfType<ThreatInfo>().Any() )
            {
                return items.OfType<ThreatInfo>().ToList();
            }
        }

        return (List<ThreatInfo>)serializationInfo.GetValue( "Threats", typeof( List<ThreatInfo> ) );
    }

    public static bool operator ==( QuarantinedItem? left, QuarantinedItem? right )
    {
        return Equals( left, right );
    }

    public static bool operator !=( QuarantinedItem? left, QuarantinedItem? right )
    {
        return !Equals( left, right );
    }

    public bool Equals( IQuarantinedItem? other )
    {
        if( other is null )
        {
            return false;
        }

        if( ReferenceEquals( this, other ) )
        {
            return true;
        }

        // Only another QuarantinedItem can be equal, so a different IQuarantinedItem
        // implementation with the same Id compares unequal.
        return other is QuarantinedItem item && Id == item.Id;
    }

    public override bool Equals( object? obj )
    {
        return ReferenceEquals( this, obj ) || obj is QuarantinedItem item && Equals( item );
    }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }

    public void GetObjectData( SerializationInfo info, StreamingContext context )
    {
        info.AddValue( "Id", Id.ToString( "D" ) );
        info.AddValue( "OriginalLocation", OriginalLocation );
        // The declared type List<ThreatInfo> matches the KnownType attributes and the list form
        // that GetThreats returns directly.
        info.AddValue( "Threats", Threats, typeof( List<ThreatInfo> ) );
        info.AddValue( "QuarantinedAt", QuarantinedAt );
    }
}
