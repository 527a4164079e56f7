/*
 * Power settings sent in a change request, mapped to the state, standby-time and
 * no-passive-standby JSON keys. All three are strings, so numbers and flags go out as quoted text,
 * such as the "60" and "true" set by ChangePowerState. A different Power type in the Response
 * namespace shares this name.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models.RemoteControl.Requests
{
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.Maintainability", "CA1724:TypeNamesShouldNotMatchNamespaces", MessageId = "Brirolin.Shared.Models.RemoteControl.Requests.Power")]
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "Power")]
    [SuppressMessage("Microsoft.Maintainability", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Power")]
    public class Power
    {
        [JsonProperty("state")]
        public string PowerState { get; set; }

        [JsonProperty("standby-time")]
        public string StandByTime { get; set; }

        [JsonProperty("no-passive-standby")]
        public string NoPassiveStandby { get; set; }
    }
}
