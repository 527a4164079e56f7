/*
 * Analytics sink: set the screen name, send category and action events with an optional label and
 * value, and dispatch local hits.
 */
namespace Brirolin.Shared.Interfaces
{
    public interface IAnalytics
    {
        void SetScreenName(string screenName);
        void SendEvent(
            string category,
            string action,
            string label = null,
            long? val = null);
        void DispatchLocalHits();
    }
}
