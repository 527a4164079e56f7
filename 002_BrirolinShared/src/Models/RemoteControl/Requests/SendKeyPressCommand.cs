/*
 * Builds the JSON body for a key-press request by nesting a numeric code inside the shared POST
 * envelope.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Brirolin.Shared.Models.RemoteControl.Requests
{
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Resource")]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "SendKeyPressCommand")]
    public class SendKeyPressCommand : BasePostRequest<KeyPressCommand>
    {
        public override KeyPressCommand Data { get; set; }

        /// <summary>
        /// The int code is converted with ToString and sent as a quoted string; for example, 42
        /// becomes "42". The resource is fixed to /rc/remote, and the result nests as
        /// data.remote.key.code.
        /// </summary>
        public static string ToJsonSerialisedString(int code)
        {
            var json = new SendKeyPressCommand
            {
                Method = "POST",
                Resource = "/rc/remote",
                Data = new KeyPressCommand
                {
                    Remote = new Remote
                    {
                        Key = new RemoteKey
                        {
                            Code = code.ToString()
                        }
                    }
                }
            };

            return JsonConvert.SerializeObject(json);
        }
    }
}
