/*
 * Turns an event name and a property bag into a serialized Heap event record, stamped with the
 * current user id and the UTC time. Top-level properties are filtered against the configured
 * blacklist. Scalar values are copied, and object values under an unwrap key are flattened into
 * the same level. Anything else is dropped.
 */
using Foundation.Annotations;
using Foundation.Tracking.Heap.Abstraction;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Foundation.Tracking.Heap.Internal
{
	internal sealed class HeapEventRecordFactory : IHeapEventRecordFactory
	{
		private readonly IEventDataSerializer m_EventDataSerializer;
		private readonly IHeapUserIdProvider m_UserIdProvider;

		public HeapEventRecordFactory(IEventDataSerializer eventDataSerializer, IHeapUserIdProvider userIdProvider)
		{
			Check.NotNull(eventDataSerializer, nameof(eventDataSerializer));
			Check.NotNull(userIdProvider, nameof(userIdProvider));
			m_EventDataSerializer = eventDataSerializer;
			m_UserIdProvider = userIdProvider;
		}

		public EventRecord Create(string eventName, IReadOnlyDictionary<string, object?> propertyBag)
		{
			Check.NotNull(eventName, nameof(eventName));
			Check.NotNull(propertyBag, nameof(propertyBag));

			object? identity = m_UserIdProvider.GetUserId();
			// A single timestamp is used both inside the payload and on the record, so the two
			// always match.
			DateTimeOffset timestamp = DateTimeOffset.UtcNow;

			Dictionary<string, object?> properties = CreatePropertyBagWithoutBlacklistedProps(propertyBag);

			var eventProperties = new Dictionary<string, object?>
			{
				{ "event", eventName },
				{ "identity", identity },
				{ "timestamp", timestamp },
				{ "properties", properties }
			};

			return new EventRecord(m_EventDataSerializer.Serialize(eventProperties), timestamp);
		}

		/// <summary>
		/// For example, {level: 1, count: 3, ratio: 0.5, Diagnostic: {a: 1, b: [1]}} gives {count:
		/// 3, a: 1}. Here level is blacklisted, and the double and the array are not kept types.
		/// </summary>
		private static Dictionary<string, object?> CreatePropertyBagWithoutBlacklistedProps(IReadOnlyDictionary<string, object?> propertyBag)
		{
			var result = new Dictionary<string, object?>();

			foreach (KeyValuePair<string, object?> pair in propertyBag)
			{
				if (HeapConfiguration.BlackListedProps.Contains(pair.Key))
				{
					continue;
				}

				IterateProps(pair.Key, pair.Value, result);
			}

			return result;
		}

		private static void IterateProps(string key, object? value, IDictionary<string, object?> properties)
		{
			// Only these scalar types are kept, whether as plain CLR values or as JSON tokens.
			// Floating-point numbers, arrays and other objects fall through.
			if (value is bool or int or long or string or DateTime or DateTimeOffset or null ||
				(value is JValue { Type: JTokenType.Boolean or JTokenType.Integer or JTokenType.Null or JTokenType.String or JTokenType.Date }))
			{
				// A duplicate key, for example when an unwrapped child has the same name as a
				// top-level property, overwrites the earlier value.
				properties[key] = value;
				return;
			}

			// Children of an unwrap key are flattened recursively and are not checked against the
			// blacklist. An unwrap key holding a non-object value is dropped.
			if (HeapConfiguration.UnwrapProps.Contains(key))
			{
				if (value is JObject jObject)
				{
					foreach (var token in jObject)
					{
						IterateProps(token.Key, token.Value, properties);
					}
				}
			}
		}
	}
}
