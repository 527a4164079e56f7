/*
 * Root of a power status reply. XmlSerializer reads it from a response element with a power child,
 * while JSON uses the power and resource keys. Resource is XmlIgnore, so it stays null when the
 * reply is parsed from XML.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Brirolin.Shared.Models.RemoteControl.Response
{
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.Maintainability", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Power")]
    [XmlType(AnonymousType = true)]
    [XmlRoot("response")]
    public class PowerResponse
    {
        [JsonProperty("resource")]
        [XmlIgnore]
        public string Resource { get; set; }

        [JsonProperty("power")]
        [XmlElement]
        public Power Power { get; set; }
    }
}
