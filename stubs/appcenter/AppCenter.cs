// Stand-in for Microsoft.AppCenter, Analytics and Crashes (not served here): nothing is sent, errors are printed.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception) => Console.WriteLine($"[error] {exception}");
    }
}
