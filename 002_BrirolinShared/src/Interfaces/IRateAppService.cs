/*
 * Receives app-rating events such as sessions, upgrades and dismissals, and answers whether to
 * show the popup.
 */
namespace Brirolin.Shared.Interfaces
{
    public interface IRateAppService
    {
        void SessionStarted();
        void AppUpgraded();
        void EventFailed();
        void AppRated();
        void RateLater();
        void PopupDismissed();
        bool ShouldShowPopup();
    }
}
