// Stand-in of Microsoft.AppCenter with Analytics and Crashes: Start records the services it was
// asked to start; nothing is sent anywhere.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static readonly List<Type> StartedServices = new List<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            StartedServices.AddRange(services);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
    }
}
