// Plain stand-in for Microsoft.AppCenter (telemetry service, not served): nothing is sent;
// each call writes one line to Debug.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// appSecret is ignored here, whereas the real AppCenter.Start uses it to identify the app
        /// to the service.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Debug.WriteLine("AppCenter.Start: " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
            Debug.WriteLine("Analytics.TrackEvent: " + name);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Debug.WriteLine("Crashes.TrackError: " + exception?.Message
                + (properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value))));
        }
    }
}
