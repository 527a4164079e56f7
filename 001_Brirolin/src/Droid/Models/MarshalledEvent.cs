/*
 * Copies an Event's event id, service id, local id and name into plain properties; the empty
 * constructor allows filling them afterwards, and ToString shows both ids, with the service id
 * labelled as channel.
 */
using Brirolin.Shared.Models;

namespace Brirolin.Droid.Models
{
    internal class MarshalledEvent
    {
        public int EventId { get; set; }
        public int ServiceId { get; set; }
        public string LocalId { get; set; }
        public string Name { get; set; }

        public MarshalledEvent(Event evt)
        {
            EventId = evt.evtId;
            ServiceId = evt.svcId;
            Name = evt.name;
            LocalId = evt.localId;
        }

        public MarshalledEvent()
        {
        }

        public override string ToString()
        {
            return $"Event ID - {EventId}, Channel ID - {ServiceId}";
        }
    }
}
