// Stand-in for the Firebase Analytics SDK: LogEvent keeps each event in AnalyticsLog and prints it.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            AnalyticsLog.Add(name, parameterName, parameterValue);
        }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            AnalyticsLog.Add(name, parameterName, parameterValue);
        }

        public static void LogEvent(string name, string parameterName, float parameterValue)
        {
            AnalyticsLog.Add(name, parameterName, parameterValue);
        }
    }
}
