/*
 * Pairs an event id and notification body text with the related Event object.
 */
namespace Brirolin.Shared.Models
{
    public class ReminderLocalNotificationItem
    {
        public int EventID { get; set; }
        public string Body { get; set; }
        public Event Event { get; set; }
    }
}
