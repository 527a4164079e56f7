/*
 * Keeps lists of pending and handled events plus series reminders. The constructor creates all
 * three as empty lists, so a new instance never holds null lists.
 */
using System.Collections.Generic;
namespace Brirolin.Shared.Models
{
    public class Reminders
    {
        public List<Event> Pending { get; set; }
        public List<Event> Handled { get; set; }
        public List<SeriesReminder> SeriesReminders {get; set;}

        public Reminders()
        {
            Pending = new List<Event>();
            Handled = new List<Event>();
            SeriesReminders = new List<SeriesReminder>();
        }
    }
}
