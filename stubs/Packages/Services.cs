// Stand-in for the NativeShare plugin (NativeShareNamespace) and Unity Analytics' custom events
// (UnityEngine.Analytics), written for this port: there is no host to share with or report to,
// so each prints one line to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NativeShareNamespace
{
    public class NativeShare
    {
        private readonly List<string> files = new List<string>();

        public NativeShare AddFile(string filePath, string mime = null) { files.Add(filePath); return this; }

        // Prints "share: <files>".
        public void Share() { Console.Out.WriteLine("share: " + string.Join(", ", files)); }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class AnalyticsEvent
    {
        // Prints "analytics: NAME key=value, key=value" with the keys in the dictionary's order.
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            var pairs = eventData == null ? Enumerable.Empty<string>()
                : eventData.Select(kv => kv.Key + "=" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
            Console.Out.WriteLine(("analytics: " + customEventName + " " + string.Join(", ", pairs)).TrimEnd());
            return AnalyticsResult.Ok;
        }
    }
}
