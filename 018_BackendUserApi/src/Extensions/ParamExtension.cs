/*
 * Turns request parameter objects into the forms the backend calls send: a query-style string
 * built by reflection, JSON bodies for the Wireguard connect and session requests, and a key/value
 * dictionary for login. Each method reads only the parameter object it is given and shares no
 * state with the others. The two Wireguard methods copy parameters into a model request type and
 * serialize it with DataContractJsonSerializer. The login method leaves out every null value, so
 * the dictionary holds only the fields that were set, plus two that are always present.
 */
using Backend.UserApi.Attributes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Backend.UserApi.Extensions
{
    internal static class ParamExtension
    {
        /// <summary>
        /// Emits "&amp;Name=value" for each property marked with StringifyIncludedAttribute whose
        /// value is non-null, so the result starts with '&amp;' unless it is empty. For example,
        /// marked properties A=1 and B=null give "&amp;A=1". Values are inserted as their
        /// ToString() text with no escaping.
        /// </summary>
        internal static string AttributesToString(this object obj)
        {
            IEnumerable<PropertyInfo> props = obj.GetType().GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(StringifyIncludedAttribute)));
            StringBuilder builder = new StringBuilder();
            foreach (PropertyInfo prop in props)
            {
                object value = prop.GetValue(obj);
                if (value != null)
                {
                    StringifyIncludedAttribute attribute = prop.GetCustomAttribute<StringifyIncludedAttribute>();
                    String str = value.ToString();
                    builder.AppendFormat(CultureInfo.InvariantCulture, "&{0}={1}", prop.Name, str);
                }
            }

            return builder.ToString().Trim();
        }

        /// <summary>
        /// Builds a WireguardConnectRequest, serializes it to a UTF-8 JSON string and returns that
        /// string.
        /// </summary>
        internal static string SerializeRequest(this Parameters.WireguardConnectParams parameters)
        {
            var request = new Model.Wireguard.WireguardConnectRequest
            {
                ClientPublicKey = parameters.PublicKey,
                NextHopes = parameters.PersonalBridgeNodes?.Select(p => p.ToString()).ToArray(),
                UserName = parameters.UserName,
                Password = parameters.Password,
                AccessToken = parameters.AccessToken
            };

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(Model.Wireguard.WireguardConnectRequest));

            using (MemoryStream ms = new MemoryStream())
            {
                serializer.WriteObject(ms, request);

                // Serialization writes UTF-8 bytes into the stream, so the string is decoded from
                // the full buffer after WriteObject completes.
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// Does the same as the connect overload, but sends only the session id and the
        /// credentials.
        /// </summary>
        internal static string SerializeRequest(this Parameters.WireguardSessionParams parameters)
        {
            Model.Wireguard.WireguardSessionRequest request = new Model.Wireguard.WireguardSessionRequest
            {
                SessionId = parameters.SessionId,
                UserName = parameters.UserName,
                Password = parameters.Password,
                AccessToken = parameters.AccessToken
            };

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(Model.Wireguard.WireguardSessionRequest));

            using (MemoryStream ms = new MemoryStream())
            {
                serializer.WriteObject(ms, request);

                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// Builds form-style login data. Each key is added at most once, so Add never meets a
        /// duplicate. Null checks skip only null values, so an empty string is still sent.
        /// </summary>
        internal static Dictionary<string, string> SerializeRequest(this Parameters.LoginParams parameters)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            if (parameters.AccessToken != null)
            {
                data.Add("AccessToken", parameters.AccessToken);
            }

            // AuthenticationMethod is always present and falls back to the anonymous method when
            // none is given.
            data.Add("AuthenticationMethod", parameters.AuthenticationMethod != null ? parameters.AuthenticationMethod.Method : Misc.AuthenticationMethod.Anonymous.Method);

            if (parameters.DeviceId != null)
            {
                data.Add("DeviceId", parameters.DeviceId);
            }

            // DeviceType is always sent with this fixed value, whatever the parameters hold.
            data.Add("DeviceType", "2");

            if (parameters.DeviceName != null)
            {
                data.Add("DeviceName", parameters.DeviceName);
            }

            if (parameters.CarrierId != null)
            {
                data.Add("CarrierId", parameters.CarrierId);
            }

            if (parameters.Mcc != null)
            {
                data.Add("Mcc", parameters.Mcc);
            }

            if (parameters.Mnc != null)
            {
                data.Add("Mnc", parameters.Mnc);
            }

            if (parameters.Email != null)
            {
                data.Add("Email", parameters.Email);
            }

            if (parameters.Idfa != null)
            {
                data.Add("Idfa", parameters.Idfa);
            }

            if (parameters.TimeZone != null)
            {
                data.Add("TimeZone", parameters.TimeZone);
            }

            if (parameters.Language != null)
            {
                data.Add("Language", parameters.Language);
            }

            if (parameters.Country != null)
            {
                data.Add("Country", parameters.Country);
            }

            return data;
        }
    }
}
