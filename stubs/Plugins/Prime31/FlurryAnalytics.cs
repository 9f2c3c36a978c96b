// Stands in for Prime31's Flurry analytics plug-in: the service is not here; a session start sends nothing.
namespace Prime31
{
    public static class FlurryAnalytics
    {
        public static void startSession(string apiKey, bool enableCrashReporting)
        {
        }
    }
}
