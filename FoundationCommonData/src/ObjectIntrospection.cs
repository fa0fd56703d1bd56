/*
 * Walks an object graph and reports it as calls on an IObjectInspector: PropertyKey before each
 * member, Value for scalars, and StartObject/EndObject or StartArray/EndArray around nested
 * structures. InspectValue is the dispatcher, routing property bags, arrays, object collections
 * and JSON tokens to the other methods, which call back into it per element. InspectPropertyBag,
 * InspectSerializable and InspectJObject emit only keys and values, so their caller must wrap them
 * in StartObject and EndObject. Failures gain context in Exception.Data and are rethrown with
 * stack traces intact.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Foundation.Common.Extensions;
using Foundation.Common.Reflection;
using Newtonsoft.Json.Linq;

namespace Foundation.Common.Data
{
    internal static class ObjectIntrospection
    {
        /// <summary>
        /// On failure the key and value are added to the exception's Data before rethrowing; with
        /// nested bags each enclosing level overwrites these entries, so the outermost pair
        /// remains.
        /// </summary>
        public static void InspectPropertyBag(IEnumerable<KeyValuePair<string, object>> propertyBag,
            IObjectInspector inspector)
        {
            foreach (var (key, value) in propertyBag) {
                inspector.PropertyKey(key);
                try {
                    InspectValue(value, null, inspector);
                }
                catch (Exception e) {
                    e.Data["Key"] = key;
                    e.Data["Value"] = value;
                    throw;
                }
            }
        }

        public static void InspectSerializable(ISerializable serializable, Type type, IObjectInspector inspector)
        {
            var info = new SerializationInfo(type, Statics.FormatterConverter);
            // Each entry's declared ObjectType is passed on below, so object-typed dispatch uses
            // that type instead of the runtime type.
            serializable.GetObjectData(info, new StreamingContext(StreamingContextStates.All));

            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext()) {
                var entry = enumerator.Current;
                inspector.PropertyKey(entry.Name);
                InspectValue(entry.Value, entry.ObjectType, inspector);
            }
        }

        public static void InspectValue(object? value, Type? valueType, IObjectInspector inspector)
        {
            if (value == null) {
                inspector.Value(value);
                return;
            }

            // Convert.GetTypeCode gives TypeCode.Object for any value that is not IConvertible, so
            // strings, numbers, booleans and DateTime reach the default branch and go straight to
            // Value. The valueType hint only affects the Object branch, whose tests run in order:
            // a well-known system type is reported as a value even if a later test would also
            // match, and a type matching none of them throws.
            var typeCode = Convert.GetTypeCode(value);
            switch (typeCode) {
                case TypeCode.Object:
                    var type = valueType ?? value.GetType();
                    if (type.IsWellKnownSystemType()) {
                        inspector.Value(value);
                    }
                    else if (type.IsArray) {
                        InspectArray((Array) value, type.GetElementType(), inspector);
                    }
                    else if (type.IsJToken()) {
                        InspectJToken((JToken) value, inspector);
                    }
                    else if (type.IsPropertyBag()) {
                        inspector.StartObject();
                        // The casts here and below require that IsPropertyBag implies
                        // IDictionary<string, object> and IsCollectionOfObject implies
                        // ICollection<object>.
                        InspectPropertyBag((IDictionary<string, object>) value, inspector);
                        inspector.EndObject();
                    }
                    else if (type.IsCollectionOfObject()) {
                        InspectCollection((ICollection<object>) value, inspector);
                    }
                    else {
                        throw Errors.ValueTypeNotSupported(type);
                    }
                    break;
                case TypeCode.Empty:
                case TypeCode.DBNull:
                    inspector.Value(null);
                    break;
                default:
                    inspector.Value(value);
                    break;
            }
        }

        public static void InspectCollection(ICollection<object> collection, IObjectInspector inspector)
        {
            inspector.StartArray();
            foreach (var item in collection) {
                InspectValue(item, null, inspector);
            }
            inspector.EndArray();
        }

        public static void InspectArray(Array value, Type elementType, IObjectInspector inspector)
        {
            // Element types are screened before any output, so a rejected array emits nothing: an
            // element type that is itself an array, such as int[][], throws NotSupportedException,
            // and element types with code Empty or DBNull throw as well.
            var typeCode = TypeTraits.GetTypeCode(elementType);
            switch (typeCode) {
                case TypeCode.Object:
                    if (elementType.IsArray) {
                        throw new NotSupportedException("Multidimensional arrays not supported");
                    }

                    break;
                case TypeCode.Empty:
                case TypeCode.DBNull:
                    throw Errors.ArrayTypeNotSupported(elementType);
            }

            inspector.StartArray();
            // i counts completed items, so a failure on the third element records item-index 2; in
            // nested arrays an enclosing level overwrites it.
            var i = 0;
            try {
                foreach (var item in value) {
                    // Do not pass element type to InspectValue to enable runtime type discovery.
                    InspectValue(item, (elementType.IsInterface || elementType == TypeCache.Object) ? null : elementType, inspector);
                    i++;
                }
            }
            catch (Exception e) {
                e.Data["item-index"] = i;
                throw;
            }
            inspector.EndArray();
        }
        
        public static void InspectJObject(JObject obj, IObjectInspector inspector)
        {
            foreach (var (key, token) in obj) {
                inspector.PropertyKey(key);
                InspectJToken(token, inspector);
            }
        }
        
        public static void InspectJToken(JToken? token, IObjectInspector inspector)
        {
            if (token == null) {
                inspector.Value(null);
                return;
            }
            
            // JSON objects and arrays recurse with their own start and end markers, and None, Null
            // and Undefined are all reported as null.
            switch (token.Type) {
                case JTokenType.Object:
                    inspector.StartObject();
                    InspectJObject((JObject) token, inspector);
                    inspector.EndObject();
                    break;
                case JTokenType.Array:
                    inspector.StartArray();
                    foreach (var item in (JArray) token) {
                        InspectJToken(item, inspector);
                    }

                    inspector.EndArray();
                    break;
                case JTokenType.None:
                case JTokenType.Null:
                case JTokenType.Undefined:
                    inspector.Value(null);
                    break;
                // A property token only reaches here when passed in directly, because
                // InspectJObject reads name and value pairs rather than property tokens.
                case JTokenType.Constructor:
                case JTokenType.Property:
                    throw new InvalidOperationException();
                case JTokenType.Boolean:
                case JTokenType.Date:
                case JTokenType.Float:
                case JTokenType.Guid:
                case JTokenType.Integer:
                case JTokenType.String:
                case JTokenType.TimeSpan:
                case JTokenType.Uri:
                    inspector.Value(((JValue) token).Value);
                    break;
                case JTokenType.Raw:
                    // A raw token's value goes back through InspectValue so it is dispatched by
                    // its runtime type.
                    var raw = ((JValue) token).Value;
                    InspectValue(raw, null, inspector);
                    break;
                case JTokenType.Bytes:
                    throw new InvalidOperationException();
                // Comments emit no call at all, so they leave no element in an array's output.
                case JTokenType.Comment:
                    break;
            }
        }
    }
}
