/*
 * Subscriber profile from the user API: locale, carrier, given name, purchases, social data and
 * bundle, with internal members for name, numeric id and device and session counts. The class is a
 * DataContract, so only members marked DataMember are read from or written to JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Backend.UserApi.Misc;

namespace Backend.UserApi.Model.UserInfo
{
    [DataContract]
    public class Subscriber
    {
        [DataMember(Name = "locale")]
        public string Locale { get; set; }
        
        [DataMember(Name = "carrier_id")]
        public string CarrierId { get; set; }
        
        [DataMember(Name = "carrier_name")]
        public string CarrierName { get; set; }

        /// <summary>
        /// AuthenticationMethod, Condition, ExtRef, RegistrationTime and ConnectionTime have no
        /// DataMember, so deserialization leaves them at their type defaults.
        /// </summary>
        public AuthenticationMethod AuthenticationMethod { get; set; }
        [DataMember(Name = "given_name")]
        public string GivenName { get; set; }
        
        public int Condition { get; set; }

        [DataMember(Name = "purchases")]
        public IList<Purchase> Purchases { get; set; }

        public string ExtRef { get; set; }

        public DateTime RegistrationTime { get; set; }

        public DateTime ConnectionTime { get; set; }

        [DataMember(Name = "social")]
        public Social Social { get; set; }
        
        [DataMember(Name = "name")]
        internal string Name { get; set; }
        
        [DataMember(Name = "id")]
        internal long Id { get; set; }
        
        [DataMember(Name = "activated_devices")]
        internal int ActivatedDevices { get; set; }
        
        [DataMember(Name = "active_sessions")]
        internal int ActiveSessions { get; set; }
        
        [DataMember(Name = "bundle")]
        internal Bundle Bundle { get; set; }
    }
}
