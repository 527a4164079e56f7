/*
 * Data models deserialized from, and in some cases serialized to, JSON with Newtonsoft.Json:
 * paired-device responses, the authentication configuration with its base URL set, channel and
 * event listings, deep-link items, device records and device details for crash reports.
 * JsonProperty attributes map the service's key names onto the C# properties. Properties without
 * an attribute bind by name, which Newtonsoft matches case-insensitively when reading.
 */
using System;

namespace Brirolin.Shared.Models
{
    /// <summary>
    /// Reply listing the devices paired to the account, with a status, code and message.
    /// </summary>
    public class GetPairedDevicesResponse
    {
        public GetPairedDevicesResponse()
        {
            // Set here so that Devices is an empty list, not null, when the JSON has no "device"
            // key.
            Devices = new System.Collections.Generic.List<GetPairedDevicesDevice>();
        }

        public bool Status { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
        [Newtonsoft.Json.JsonProperty("pairedstatus")]
        public bool PairedStatus { get; set; }
        [Newtonsoft.Json.JsonProperty("default_deviceId")]
        public int DefaultDeviceId { get; set; }
        [Newtonsoft.Json.JsonProperty("device")]
        public System.Collections.Generic.List<GetPairedDevicesDevice> Devices { get; set; }
    }

    /// <summary>
    /// One entry of the paired-device list. Id has no attribute and binds to an "id" key by name.
    /// </summary>
    public class GetPairedDevicesDevice
    {
        public int Id { get; set; }
        [Newtonsoft.Json.JsonProperty("deviceid")]
        public string DeviceId { get; set; }
        [Newtonsoft.Json.JsonProperty("devicename")]
        public string DeviceName { get; set; }
    }

    /// <summary>
    /// Authentication configuration: credentials, sign-in type, client and app ids, the form and
    /// flow names used for registration, login and password reset, and the set of base URLs in
    /// Paths.
    /// </summary>
    public class AuthFile
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Type { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName="janrainClientId")]
        public string JanrainClientId { get; set; }
        public string CaptureAppId { get; set; }
        public string EngageAppId { get; set; }
        public BaseUrls Paths { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "registration_form")]
        public string RegistrationForm { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "registration_flow")]
        public string RegistrationFlow { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "registration_flow_version")]
        public string RegistrationFlowVersion { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "login_form")]
        public string LoginForm { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "login_flow")]
        public string LoginFlow { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "forgot_password_form")]
        public string ForgotPasswordForm { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "forgot_password_flow")]
        public string ForgotPasswordFlow { get; set; }
    }

    /// <summary>
    /// Base URLs keyed by the kind of request. EpgV3 is pinned to "epgv3", which also fixes the key
    /// name when this object is written back out.
    /// </summary>
    public class BaseUrls
    {
        public string DeepLink { get; set; }
        public string Image { get; set; }
        public string SrvList { get; set; }
        public string ChList { get; set; }
        public string Regional { get; set; }
        public string Epg { get; set; }
        [Newtonsoft.Json.JsonProperty("epgv3")]
        public string EpgV3 { get; set; }
        public string EpgAbout { get; set; }
        public string EpgSearch { get; set; }
        public string Help { get; set; }
        public string RemoteRecord { get; set; }
        public string CynotixId { get; set; }
        public string Register { get; set; }
        public string Pairing { get; set; }
        public string Mac { get; set; }
    }

    public class Channel
    {
        public int channelid { get; set; }
        public string channelname { get; set; }
        public int lcn { get; set; }
        public string logourl { get; set; }
        public bool tstv { get; set; }
        public System.Collections.Generic.List<Event> @event { get; set; }
    }

    /// <summary>
    /// Channel list reply holding a refresh timestamp and the region data.
    /// </summary>
    public class ChannelListResponse
    {
        public long refreshDateTime { get; set; }
        public Regions regions { get; set; }

        /// <summary>
        /// Extends Region with a list of Genre entries, which starts empty so it is never null when
        /// the key is missing.
        /// </summary>
        public class Regions : Region
        {
            public System.Collections.Generic.List<Genre> Genre { get; set; }

            public Regions()
            {
                Genre = new System.Collections.Generic.List<Genre>();
            }
        }
    }

    /// <summary>
    /// A refresh timestamp plus a channel list that starts empty.
    /// </summary>
    public class Channels
    {
        public Channels()
        {
            channel = new System.Collections.Generic.List<Channel>();
        }

        public long refreshDateTime { get; set; }
        public System.Collections.Generic.List<Channel> channel { get; set; }
    }

    /// <summary>
    /// With NullValueHandling.Ignore, null properties are left out when writing JSON, and a JSON
    /// null leaves the property unchanged when reading.
    /// </summary>
    public class DeepLinkChannelItem
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "platform", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Platform { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "scheme_name", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SchemeName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "channel_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ChannelId { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "action", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Action { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "uri", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Uri { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "app_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string AppId { get; set; }
    }

    public class DeepLinkItem
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "uri", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Uri { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "action", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Action { get; set; }

        /// <summary>
        /// Property name SchemaName, JSON key "scheme_name".
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "scheme_name", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SchemaName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "channel_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ChannelId { get; set; }

        /// <summary>
        /// An int cannot be null, so DefaultValueHandling.Ignore is what drops the key when EventId
        /// is 0 on writing.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "event_id", DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int EventId { get; set; }
        
        [Newtonsoft.Json.JsonProperty(PropertyName = "programme_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ProgrammeId { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "app_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string AppId { get; set; }

        /// <summary>
        /// Availability bounds are kept as raw strings and not parsed into dates here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "available_from", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string AvailableFrom { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "available_to", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string AvailableTo { get; set; }
    }

    /// <summary>
    /// Every member is marked JsonIgnore, so Newtonsoft neither reads nor writes any of them; they
    /// are only set and read in code.
    /// </summary>
    public class DeepLinkResponse
    {
        [Newtonsoft.Json.JsonIgnore]
        public string Url { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string RawJson { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public System.Collections.Generic.List<DeepLinkItem> DeepLinkItems { get; set; }
    }

    /// <summary>
    /// Lowercase deviceid and devicename match the JSON keys that GetPairedDevicesDevice maps
    /// through attributes.
    /// </summary>
    public class Device
    {
        public int Id { get; set; }
        public string deviceid { get; set; }        
        public string devicename { get; set; }
    }

    /// <summary>
    /// Device plus the URL, postcode, Usn, an expiry and the time of last contact, kept for a
    /// device found locally.
    /// </summary>
    public class LocalDevice : Device
    {
        public string Url { get; set; }
        public string Postcode { get; set; }
        public string Usn { get; set; }
        public DateTime Expiry { get; set; }
        public DateTime LastContacted { get; set; }
    }

    /// <summary>
    /// Details of the device, app and network, stored as plain strings apart from the HasInternet
    /// flag.
    /// </summary>
    public class DeviceInfoCrashes
    {
        public string AppVersion { get; set; }
        public string DeviceName { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Version { get; set; }
        public string Idom { get; set; }
        public string Platform { get; set; }
        public bool HasInternet { get; set; }
        public string ConnectionType { get; set; }
        public string Bandwith { get; set; }
    }
}
