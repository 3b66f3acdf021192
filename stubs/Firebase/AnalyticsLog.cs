// Stand-in for the Firebase Analytics backend: the events logged so far, readable by the host and tests.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public sealed record AnalyticsEvent(string Name, string Parameter, object Value);

    public static class AnalyticsLog
    {
        public static readonly List<AnalyticsEvent> Events = new List<AnalyticsEvent>();

        public static void Clear()
        {
            Events.Clear();
        }

        internal static void Add(string name, string parameter, object value)
        {
            Events.Add(new AnalyticsEvent(name, parameter, value));
            UnityEngine.Debug.Log("[analytics] " + name + " " + parameter + "=" + value);
        }
    }
}
