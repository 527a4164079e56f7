/*
 * Extends Event with showcase fields. sc_title reads and writes the inherited name member, so
 * setting either one changes the other.
 */
using Newtonsoft.Json;
namespace Brirolin.Shared.Models
{
    public class ShowcaseEvent : Event
    {
        public string sc_title
        {
            get => name;
            set
            {
                name = value;
            }
        }

        public string sc_description { get; set; }
        public string sc_longDescription { get; set; }
        public string sc_image { get; set; }
        public string pick_flag { get; set; }
    }
}
