/*
 * Analytics contract that reports page start and end by name, and events with optional int values.
 */
namespace com.dallato.app
{
    public interface IOnlineAnalytics
    {
        void OnPageStart(string pagename);
        void OnPageEnd(string pagename);
        void OnEvent(string eventId);
        void OnEvent(string eventId, int value);
    }
}
