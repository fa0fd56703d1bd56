using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data.Coding;

namespace Foundation.Tracking;

/// <summary>
///     Holds event payload default values.
/// </summary>
[SuppressMessage("ReSharper", "LocalVariableHidesMember")]
[DataContract]
public sealed record TrackMetadata : IExtensibleDataObject
{
    /// <summary>
    /// Fixed to milliseconds here, so the seconds branch below is taken only if this initializer
    /// changes.
    /// </summary>
    private readonly UnixTimeKind _timeKind = UnixTimeKind.Milliseconds;
    private readonly string _eventName;
    /// <summary>
    /// The caller's dictionary is kept as given, not copied, so later changes to it show through
    /// Properties.
    /// </summary>
    private readonly IDictionary<string, object> _properties;
    private readonly DateTimeOffset _constructionTime;
    private ExtensionDataObject? _extensionData;

    /// <summary>
    ///     Initializes a new instance of the <see cref="TrackMetadata" /> class.
    /// </summary>
    /// <param name="eventName">The event name.</param>
    /// <param name="properties">The properties.</param>
    public TrackMetadata(string eventName, IDictionary<string, object> properties)
    {
        _eventName = Check.NotEmpty(eventName, nameof(eventName));
        _properties = Check.NotNull(properties, nameof(properties));

        // The packet timestamp, when present and convertible, sets the construction time;
        // otherwise the time of construction is used.
        _constructionTime = TryDeserializeUnixTime(properties, out var unixTime)
            ? unixTime
            : DateTimeOffset.UtcNow;
    }

    /// <summary>
    ///     Gets the event name.
    /// </summary>
    /// <value>
    ///     The event name.
    /// </value>
    [DataMember]
    public string EventName
    {
        get => _eventName;
        internal init => _eventName = value;
    }

    /// <summary>
    ///     Gets the properties.
    /// </summary>
    /// <value>
    ///     The properties.
    /// </value>
    [DataMember]
    public IDictionary<string, object> Properties
    {
        get => _properties;
        internal init => _properties = value;
    }

    /// <summary>
    ///     Gets the construction time.
    /// </summary>
    /// <value>
    ///     The construction time.
    /// </value>
    [DataMember]
    public DateTimeOffset ConstructionTime
    {
        get => _constructionTime;
        internal init => _constructionTime = value;
    }

    /// <summary>
    ///     Gets or sets the extension data.
    /// </summary>
    ExtensionDataObject? IExtensibleDataObject.ExtensionData
    {
        get => _extensionData;
        set => _extensionData = value;
    }

    #region Deconstructors

    /// <summary>
    ///     Deconstructs the specified event name.
    /// </summary>
    /// <param name="eventName">The event name.</param>
    /// <param name="properties">The properties.</param>
    public void Deconstruct(out string eventName, out IDictionary<string, object> properties)
    {
        eventName = EventName;
        properties = Properties;
    }

    #endregion

    #region Auxillary

    /// <summary>
    /// Runs from the constructor, which relies on _timeKind already holding its initializer value.
    /// </summary>
    private bool TryDeserializeUnixTime(IDictionary<string, object> properties, out DateTime time)
    {
        time = default;

        if (properties.TryGetValue(TrackingConstants.PacketTimestamp, out var unixRaw))
        {
            // Convert.ToInt64 throws on values it cannot convert, such as non-numeric strings, so
            // a bad timestamp fails construction instead of falling back.
            var unixTime = Convert.ToInt64(unixRaw, CultureInfo.InvariantCulture);

            if (_timeKind == UnixTimeKind.Milliseconds)
            {
                var timeMilliseconds = default(DateTimeOffset);

                // A value outside the range DateTimeOffset can hold makes this return false and
                // the caller falls back to the current time.
                if (Chrono.TryFromUnixTimeMilliseconds(unixTime, out timeMilliseconds))
                {
                    // Returned as a UTC DateTime, which becomes a zero-offset DateTimeOffset when
                    // assigned.
                    time = timeMilliseconds.UtcDateTime;
                    return true;
                }
            }
            else
            {
                var timeSeconds = default(DateTimeOffset);

                if (Chrono.TryFromUnixTimeSeconds(unixTime, out timeSeconds))
                {
                    time = timeSeconds.UtcDateTime;
                    return true;
                }
            }
        }

        return false;
    }

    #endregion
}
