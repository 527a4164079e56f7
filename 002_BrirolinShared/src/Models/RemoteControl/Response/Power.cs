/*
 * Power status read back from the device. Each property carries both a Newtonsoft JSON attribute
 * and an XmlSerializer attribute, so either format can fill it. In XML the three values are
 * attributes of the power element rather than child elements. All of them stay strings, so callers
 * compare state text themselves.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Brirolin.Shared.Models.RemoteControl.Response
{
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "Power")]
    [SuppressMessage("Microsoft.Maintainability", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Power")]
    [XmlType(AnonymousType = true)]
    public class Power
    {
        [JsonProperty("state")]
        [XmlAttribute("state")]
        public string PowerState { get; set; }

        [JsonProperty("transitioning-to")]
        [XmlAttribute("transitioning-to")]
        public string TransitioningTo { get; set; }

        [JsonProperty("no-passive-standby")]
        [XmlAttribute("no-passive-standby")]
        public string NoPassiveStandby { get; set; }
    }
}
