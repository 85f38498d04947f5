/*
 * Passes event names straight to AnalyticsService.LogEvent.
 */
namespace UnityApp.Foundation
{
    public static class AnalyticsManager
    {
        public static void Report(string eventName)
        {
            AnalyticsService.LogEvent(eventName);
        }
    }
}
