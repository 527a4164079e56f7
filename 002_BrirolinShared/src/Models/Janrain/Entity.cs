/*
 * Describes one user record as Newtonsoft.Json deserialises it, with each property tied to its
 * JSON key by an attribute. The nested classes cover the primaryAddress and password sub-objects,
 * and display stays a raw JObject. Keys missing from the JSON leave properties at their defaults:
 * null for references and nullable bools, and 0 for Id.
 */
namespace Brirolin.Shared.Models.Janrain
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Entity
    {
        /// <summary>
        /// Maps the primaryAddress JSON object. Every member is a string, so postcode, phone and
        /// county values are neither parsed nor normalised here.
        /// </summary>
        public class JrPrimaryAddress
        {
            [JsonProperty(PropertyName = "company")]
            public string Company { get; set; }

            [JsonProperty(PropertyName = "address2")]
            public string Address2 { get; set; }

            [JsonProperty(PropertyName = "stateAbbreviation")]
            public string StateAbbreviation { get; set; }

            [JsonProperty(PropertyName = "eircode")]
            public string Eircode { get; set; }

            [JsonProperty(PropertyName = "zipPlus4")]
            public string ZipPlus4 { get; set; }

            [JsonProperty(PropertyName = "city")]
            public string City { get; set; }

            [JsonProperty(PropertyName = "countyCode")]
            public string CountyCode { get; set; }

            [JsonProperty(PropertyName = "address1")]
            public string Address1 { get; set; }

            [JsonProperty(PropertyName = "phone")]
            public string Phone { get; set; }

            [JsonProperty(PropertyName = "zip")]
            public string Zip { get; set; }

            [JsonProperty(PropertyName = "mobile")]
            public string Mobile { get; set; }

            [JsonProperty(PropertyName = "country")]
            public string Country { get; set; }
        }

        /// <summary>
        /// Maps the value and type keys of the password object. The C# names differ from the JSON
        /// keys, so renaming these properties leaves the mapping unchanged, while editing the
        /// attribute strings changes it.
        /// </summary>
        public class JrPassword
        {
            [JsonProperty(PropertyName = "value")]
            public string PasswordValue { get; set; }

            [JsonProperty(PropertyName = "type")]
            public string PasswordType { get; set; }
        }

        /// <summary>
        /// Nullable, so a missing or null emailPreferences stays null and can be told apart from an
        /// explicit false.
        /// </summary>
        [JsonProperty(PropertyName = "emailPreferences")]
        public bool? EmailPreferences { get; set; }

        [JsonProperty(PropertyName = "birthday")]
        public string Birthday { get; set; }

        [JsonProperty(PropertyName = "familyName")]
        public string FamilyName { get; set; }

        [JsonProperty(PropertyName = "ralsatixProduct")]
        public string RalsatixProduct { get; set; }

        [JsonProperty(PropertyName = "cynotixProduct")]
        public string CynotixProduct { get; set; }

        /// <summary>
        /// The element type is object, so Newtonsoft fills these lists with JToken instances for
        /// JSON objects and arrays, and with boxed primitives for plain values, rather than with
        /// typed models.
        /// </summary>
        [JsonProperty(PropertyName = "profiles")]
        public List<object> Profiles { get; set; }

        /// <summary>
        /// Non-nullable int, so a record without an id reads as 0.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "box")]
        public List<object> Box { get; set; }

        [JsonProperty(PropertyName = "middleName")]
        public string MiddleName { get; set; }

        /// <summary>
        /// Held as a string rather than a bool, so callers must interpret whatever text the service
        /// sends.
        /// </summary>
        [JsonProperty(PropertyName = "emailVerified")]
        public string EmailVerified { get; set; }

        [JsonProperty(PropertyName = "primaryAddress")]
        public JrPrimaryAddress PrimaryAddress { get; set; }

        [JsonProperty(PropertyName = "gender")]
        public string Gender { get; set; }

        /// <summary>
        /// This and the other timestamps (created, lastLogin, birthday) are kept as strings. No
        /// date type is applied to them in this class.
        /// </summary>
        [JsonProperty(PropertyName = "lastUpdated")]
        public string LastUpdated { get; set; }

        [JsonProperty(PropertyName = "password")]
        public JrPassword Password { get; set; }

        [JsonProperty(PropertyName = "photos")]
        public List<object> Photos { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "givenName")]
        public string GivenName { get; set; }

        [JsonProperty(PropertyName = "marketingPreferences")]
        public string MarketingPreferences { get; set; }

        [JsonProperty(PropertyName = "currentLocation")]
        public string CurrentLocation { get; set; }

        [JsonProperty(PropertyName = "deactivateAccount")]
        public string DeactivateAccount { get; set; }

        [JsonProperty(PropertyName = "lastLogin")]
        public string LastLogin { get; set; }

        /// <summary>
        /// Nullable like emailPreferences, so an absent flag is null rather than false.
        /// </summary>
        [JsonProperty(PropertyName = "ralsatixCustomer")]
        public bool? RalsatixCustomer { get; set; }

        [JsonProperty(PropertyName = "cynotixCustomer")]
        public bool? CynotixCustomer { get; set; }

        [JsonProperty(PropertyName = "created")]
        public string Created { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "uuid")]
        public string Uuid { get; set; }

        [JsonProperty(PropertyName = "aboutMe")]
        public string AboutMe { get; set; }

        /// <summary>
        /// Kept as an untyped JObject, so any structure under display is accepted and read by key
        /// at run time.
        /// </summary>
        [JsonProperty(PropertyName = "display")]
        public JObject Display { get; set; }

        [JsonProperty(PropertyName = "statuses")]
        public List<object> Statuses { get; set; }
    }
}
