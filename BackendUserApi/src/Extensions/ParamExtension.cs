/*
 * Turns request parameter objects into wire forms. It builds a space-separated name=value string
 * from flagged properties, JSON bodies for the two Wireguard parameter types, and a key/value
 * dictionary for login. Each method builds fresh objects, so calls share no state.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Backend.UserApi.Attributes;
using Backend.UserApi.Constants;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Wireguard;
using Backend.UserApi.Parameters;
using JetBrains.Annotations;

namespace Backend.UserApi.Extensions
{
    [PublicAPI]
    internal static class ParamExtension
    {
        internal static string AttributesToString(this object obj)
        {
            // Reflection picks the public instance properties marked with
            // StringifyIncludedAttribute, and their order follows GetProperties, which does not
            // guarantee declaration order.
            var fields = obj.GetType().GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(StringifyIncludedAttribute)));

            var sb = new StringBuilder();

            foreach (var field in fields)
            {
                var value = field.GetValue(obj);

                // Null values are left out rather than printed as empty, so an object whose
                // flagged properties are all null yields an empty string.
                if (value == null)
                {
                    continue;
                }

                var fieldAttr = (StringifyIncludedAttribute?) Attribute.GetCustomAttribute(field, typeof(StringifyIncludedAttribute));

                var attrValue = value.ToString();
                sb.AppendFormat(CultureInfo.InvariantCulture, " {0}={1}", field.Name, attrValue);
            }

            // Each pair is written with a leading space, and Trim removes the first one, so for
            // A=1 and B=null the result is "A=1".
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Copies the connect parameters into the request data contract and writes it as JSON with
        /// DataContractJsonSerializer.
        /// </summary>
        internal static string SerializeRequest(this WireguardConnectParams parameters)
        {
            var req = new WireguardConnectRequest
            {
                ClientPublicKey = parameters.PublicKey,
                UserName = parameters.UserName,
                Password = parameters.Password,
                AccessToken = parameters.AccessToken
            };

            var ser = new DataContractJsonSerializer(typeof(WireguardConnectRequest));

            using var ms = new MemoryStream();

            ser.WriteObject(ms, req);

            // The serializer writes UTF-8 by default, so decoding the buffer as UTF-8 gives back
            // the JSON text.
            return Encoding.UTF8.GetString(ms.ToArray());
        }
        
        /// <summary>
        /// Same flow as the connect overload, with the session id in place of the public key.
        /// </summary>
        internal static string SerializeRequest(this WireguardSessionParams parameters)
        {
            var req = new WireguardSessionRequest
            {
                SessionId = parameters.SessionId,
                UserName = parameters.UserName,
                Password = parameters.Password,
                AccessToken = parameters.AccessToken
            };

            var ser = new DataContractJsonSerializer(typeof(WireguardSessionRequest));

            using var ms = new MemoryStream();

            ser.WriteObject(ms, req);

            return Encoding.UTF8.GetString(ms.ToArray());
        }
        
        /// <summary>
        /// Builds the login field dictionary: optional fields are added only when they are not
        /// null, while the authentication method and device type are always present.
        /// </summary>
        internal static Dictionary<string, string> SerializeRequest(this LoginParams parameters)
        {
            var dict = new Dictionary<string, string>();

            if (parameters.AccessToken != null)
            {
                dict.Add(DeviceDataKey.AccessToken, parameters.AccessToken);
            }

            // A null authentication method falls back to the anonymous method.
            dict.Add(DeviceDataKey.AuthenticationMethod, parameters.AuthenticationMethod != null ? parameters.AuthenticationMethod.Method : AuthenticationMethod.Anonymous.Method);

            if (parameters.DeviceId != null)
            {
                // The device id is prefixed with the carrier id, so carrier c1 and device d9 give
                // c1_d9, and a null carrier gives _d9.
                var devId = parameters.CarrierId + "_" + parameters.DeviceId;
                if (!parameters.PreventDeviceIdEncode)
                {
                    // Unless encoding is turned off, the combined id is sent as Base64 of its
                    // UTF-8 bytes.
                    devId = Convert.ToBase64String(Encoding.UTF8.GetBytes(devId));
                }

                dict.Add(DeviceDataKey.DeviceId, devId);
            }

            dict.Add(DeviceDataKey.DeviceType, DeviceType.Windows);

            if (parameters.DeviceName != null)
            {
                dict.Add(DeviceDataKey.DeviceName, parameters.DeviceName);
            }
            
            if (parameters.CarrierId != null)
            {
                dict.Add(DeviceDataKey.CarrierId, parameters.CarrierId);
            }

            if (parameters.Mcc != null)
            {
                dict.Add(DeviceDataKey.Mcc, parameters.Mcc);
            }

            if (parameters.Mnc != null)
            {
                dict.Add(DeviceDataKey.Mnc, parameters.Mnc);
            }

            if (parameters.Email != null)
            {
                dict.Add(DeviceDataKey.Email, parameters.Email);
            }

            if (parameters.Idfa != null)
            {
                dict.Add(DeviceDataKey.Idfa, parameters.Idfa);
            }
            
            if (parameters.TimeZone != null)
            {
                dict.Add(DeviceDataKey.Tz, parameters.TimeZone);
            }
            
            if (parameters.Language != null)
            {
                dict.Add(DeviceDataKey.Language, parameters.Language);
            }

            if (parameters.Country != null)
            {
                dict.Add(DeviceDataKey.Country, parameters.Country);
            }
            
            return dict;
        }
    }
}
