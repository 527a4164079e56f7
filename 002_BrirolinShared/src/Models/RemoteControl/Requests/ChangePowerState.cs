/*
 * Builds the JSON body for a power-change request by filling the shared POST envelope with a power
 * payload.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models.RemoteControl.Requests
{
    [SuppressMessage("Microsoft.Maintainability", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Resource")]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.Maintainability", "CA1724:TypeNamesShouldNotMatchNamespaces", MessageId = "Brirolin.Shared.Models.RemoteControl.Requests.Power")]
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "ChangePowerState")]
    [SuppressMessage("Microsoft.Maintainability", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "ChangePowerState")]
    public class ChangePowerState : BasePostRequest<ChangePowerStateData>
    {
        public override ChangePowerStateData Data { get; set; }

        /// <summary>
        /// Only the state varies. The standby time and no-passive-standby values are fixed strings,
        /// so they serialise as quoted text "60" and "true". The result carries method "POST",
        /// resource "/rc/power" and data.power with the given state. A null state is written as a
        /// JSON null, because SerializeObject includes null values by default.
        /// </summary>
        public static string ToJsonSerialisedString(string state)
        {
            var json = new ChangePowerState
            {
                Method = "POST",
                Resource = "/rc/power",
                Data = new ChangePowerStateData
                {
                    Power = new Power
                    {
                        PowerState = state,
                        NoPassiveStandby = "true",
                        StandByTime = "60"
                    }
                },
            };

            return JsonConvert.SerializeObject(json);
        }
    }
}
